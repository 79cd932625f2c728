/*
 * Splits a Basic Authorization header into user name and password; other schemes, or decoded text
 * without a colon, leave both empty.
 */
using System;
using System.Linq;
using System.Text;

namespace ZallaLio.WebDAV.HelperClasses
{
	public class AuthenticationInfo
	{
		public string UserName = string.Empty;
		public string Password = String.Empty;

		public AuthenticationInfo(string header)
		{
			if (header.StartsWithInvariant("Basic"))
			{
				string encodedPair = header.Substring(6);
				string decodedPair = Encoding.UTF8.GetString(Convert.FromBase64String(encodedPair));
				string[] split = decodedPair.Split(new[] { ':' }, 2);

				if (split.Length != 2)
					return;

				UserName = split[0].Replace('*', '@');
				Password = split[1];

				if (UserName.Contains('\\'))
				{
					string[] splitUserName = UserName.Split('\\');

					if (splitUserName[1].Contains("@"))
						UserName = splitUserName[1];
					else
						UserName = splitUserName[1] + "@" + splitUserName[0];
				}
			}
		}
	}
}

using System;

namespace EvbeDex.Common
{
	/// <summary>
	/// Base Attribute for Not Wanting Code to be Obfuscated
	/// Setup to be used with Obfuscation tool "Dot Fuscator"
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	#pragma warning disable 1591
	public class DoNotObfuscateAttribute : Attribute
	{
		//To String
		public override string ToString()
		{
			// Subclasses don't override this, so every variant reports this same fixed text.
			return "Do Not Obfuscate";
		}
	}
	#pragma warning restore 1591
}

using System;

namespace EvbeDex.Common
{
	/// <summary>
	/// Base Attribute for Not Wanting Code to be Obfuscated - specifically Enumerations
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum)]
	#pragma warning disable 1591
	public class DoNotObfuscateEnumAttribute : DoNotObfuscateAttribute
	{
	}
	#pragma warning restore 1591
}

using System;

namespace EvbeDex.Common
{
	/// <summary>
	/// Base Attribute for Not Wanting Code to be Obfuscated - Specifically Types
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	#pragma warning disable 1591
	public class DoNotObfuscateTypeAttribute : DoNotObfuscateAttribute
	{
	}
	#pragma warning restore 1591
}

using System;

namespace Plugin.Sdk.Attributes
{
	/// <summary>
	/// The plug-in creates one instance of the class at start.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class PrecreationAttribute : Attribute
	{
	}
}

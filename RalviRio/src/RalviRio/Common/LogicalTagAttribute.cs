using System;

namespace RalviRio.Common
{
	/// <summary>
	/// The topic of a form, which names its help page.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class LogicalTagAttribute : Attribute
	{
		public LogicalTagAttribute(string tag)
		{
			Tag = tag;
		}

		public string Tag { get; private set; }
	}
}

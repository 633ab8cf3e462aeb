using System;

namespace RalviRio.Core
{
	/// <summary>
	/// An exception that knows whether the user has already been shown what it tells.
	/// </summary>
	public class ExceptionBase : Exception
	{
		public ExceptionBase(string message)
			: base(message)
		{
		}

		public bool Handled { get; set; }
	}
}

using System;

namespace RalviRio.Core
{
	public static class DisposeHelper
	{
		/// <summary>
		/// Disposes a non-null value and sets the reference to null.
		/// </summary>
		public static void DisposeAndNull<T>(ref T value) where T : class, IDisposable
		{
			if (value != null)
			{
				value.Dispose();
				value = null;
			}
		}

		/// <summary>
		/// Like <see cref="DisposeAndNull"/>, but swallows what Dispose throws.
		/// </summary>
		public static void SafeDisposeAndNull<T>(ref T value) where T : class, IDisposable
		{
			try
			{
				DisposeAndNull(ref value);
			}
			catch
			{
				value = null;
			}
		}
	}
}

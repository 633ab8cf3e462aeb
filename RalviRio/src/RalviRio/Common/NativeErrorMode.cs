using System;
using System.Runtime.InteropServices;

namespace RalviRio.Common
{
	public static class NativeErrorMode
	{
		[Flags]
		public enum ErrorModeFlags : uint
		{
			SEM_FAILCRITICALERRORS = 0x0001
		}

		[DllImport("kernel32.dll", EntryPoint = "SetErrorMode")]
		private static extern ErrorModeFlags NativeSetErrorMode(ErrorModeFlags mode);

		/// <summary>
		/// Sets the process's error mode on Windows; elsewhere it does nothing.
		/// </summary>
		public static void SetErrorMode(ErrorModeFlags mode)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				NativeSetErrorMode(mode);
			}
		}
	}
}

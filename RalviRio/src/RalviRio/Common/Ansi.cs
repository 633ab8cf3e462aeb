/*
 * Adds the virtual terminal processing flag to the console mode of standard output through
 * kernel32 calls.
 */
using System;
using System.Runtime.InteropServices;

namespace RalviRio.Common
{
	public static class Ansi
	{
		private const int STD_OUTPUT_HANDLE = -11;
		private const uint ENABLE_VIRTUAL_TERMINAL_PROCESSING = 0x0004;

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetStdHandle(int handle);

		[DllImport("kernel32.dll")]
		private static extern bool GetConsoleMode(IntPtr handle, out uint mode);

		[DllImport("kernel32.dll")]
		private static extern bool SetConsoleMode(IntPtr handle, uint mode);

		/// <summary>
		/// Turns on escape-sequence output in the Windows console; other terminals have it already.
		/// </summary>
		public static void Initialize()
		{
			// Only NT-family Windows has these kernel32 calls, so on any other platform nothing is
			// done.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return;
			}
			IntPtr handle = GetStdHandle(STD_OUTPUT_HANDLE);
			uint mode;
			// GetConsoleMode fails when standard output is not a console, such as when it is
			// redirected to a file, and the mode is then left alone; the OR keeps every flag
			// already set.
			if (GetConsoleMode(handle, out mode))
			{
				SetConsoleMode(handle, mode | ENABLE_VIRTUAL_TERMINAL_PROCESSING);
			}
		}
	}
}

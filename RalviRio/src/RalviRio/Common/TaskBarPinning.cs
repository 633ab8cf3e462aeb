using System;
using System.Runtime.InteropServices;

namespace RalviRio.Common
{
	public static class TaskBarPinning
	{
		/// <summary>
		/// The taskbar application ID of the client.
		/// </summary>
		public const string Client = "RalviRio.Client";

		[DllImport("shell32.dll")]
		private static extern int SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string appID);

		/// <summary>
		/// Sets the process's taskbar application ID on Windows; elsewhere it does nothing.
		/// </summary>
		public static void ConfigureApplicationTaskBarPinning(string appID, string displayName, string relaunchCommand, string iconPath)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				SetCurrentProcessExplicitAppUserModelID(appID);
			}
		}
	}
}

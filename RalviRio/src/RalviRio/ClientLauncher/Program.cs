/*
 * Starts the client launcher. Main first sets the process error mode and runs environment and
 * startup initialization, turns on certificate revocation checks and configures taskbar pinning.
 * It then tries to open a debug log, and start-up goes on if that fails. Next it sets up WinForms,
 * chooses the product type and reads the "env" switch. Finally it runs the launcher dialog with
 * the raw arguments and whether Shift was held. Any exception except a cancellation is logged and
 * shown in a message box, and the log is closed last.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using RalviRio.Common;
using RalviRio.Common.Types;
using Newtonsoft.Json.Linq;
using Console = System.Console;
using RalviRio.Core;

namespace RalviRio.ClientLauncher
{
	public static class Program
	{
		#region Constants
		/// <summary>
		/// This is the file name of the RalviRio Client.
		/// </summary>
		internal const string MSClientEXE = "RalviRioClient.exe";

		/// <summary>
		/// This is the file name of the archive that contains the files of the RalviRio Client.
		/// </summary>
		internal const string MSClientArchiveFilename = "RalviRioClientFiles.dat";
		#endregion

		#region Methods - Main
		[STAThread]
		public static void Main(string[] args_)
		{
			// SEM_FAILCRITICALERRORS makes Windows return critical errors to the process instead
			// of showing a system error dialog.
			NativeErrorMode.SetErrorMode(NativeErrorMode.ErrorModeFlags.SEM_FAILCRITICALERRORS);

			MSEnv.Initialize();
			AppStartup.Initialize();
			// This is set before the dialog runs, so HTTPS connections made afterwards through
			// ServicePointManager check certificate revocation lists.
			ServicePointManager.CheckCertificateRevocationList = true;
			TaskBarPinning.ConfigureApplicationTaskBarPinning(TaskBarPinning.Client, Application.ProductName, Application.ExecutablePath, Application.ExecutablePath);

			ClientLauncherDebugLogOutput logOutput = null;
			// Logging is optional: a failure here leaves logOutput null and start-up continues.
			try
			{
				logOutput = TryInitializeDebugLog();
			}
			catch
			{
			}

			try
			{
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				// Unhandled exceptions on the UI thread get the same message box as the catch in
				// Main.
				Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

				// Whitelabel builds get default branding that uses only the default highlight
				// color.
				if (MSEnv.IsWhitelabel)
				{
					MSEnv.ProductType = ProductType.ServiceProviderEdition;
					BrandingSettings branding = new BrandingSettings();
					branding.HighlightColor = MSEnv.DefaultHighlightColor;
					MSEnv.ClientBranding = branding;
				}
				else
				{
					MSEnv.ProductType = ProductType.Server;
				}

				// enable special functionality when starting program with key SHIFT pressed
				bool shiftDown = Control.ModifierKeys == Keys.Shift;

				Switches commandLine = new Switches(args_);
				MSEnv.InitializeWebsiteEnvironment(StringUtil.Normalize(commandLine["env"]), MSConstants.EnvVarWebsiteDeploymentClient);

				Application.Run(new ClientLauncherDialog(args_, shiftDown));
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception ex)
			{
				Log.Exception("Program.Main", ex);
				HandleException(ex);
			}

			// This runs after Application.Run returns or after the error box is closed, and any
			// error while closing is ignored.
			if (logOutput != null)
			{
				try
				{
					logOutput.Close();
				}
				catch
				{
				}
			}
		}
		#endregion

		#region Methods - Event Handlers
		/// <summary>
		/// https://social.msdn.microsoft.com/Forums/vstudio/en-US/71860da4-8dcc-4499-ad9b-d1b2fefede09/net-double-exception-on-security-permission-when-run-profiled-under-net-20
		/// </summary>
		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			HandleException(e.Exception);
		}

		public static void HandleException(Exception ex)
		{
			MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		#endregion

		#region Methods - Debugging
		/// <summary>
		/// Tries to create a log file outside of any synchronization directory in %LOCALAPPDATA%, and initialize debug logging with it.
		/// </summary>
		public static ClientLauncherDebugLogOutput TryInitializeDebugLog()
		{
			string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"RalviRio Client Launcher\\RalviRioClientLauncher.log");

			try
			{
				var logOutput = new ClientLauncherDebugLogOutput(logPath);
				Log.AddOutput(logOutput);
				return logOutput;
			}
			catch
			{
				// If creating or registering the output fails, null is returned, which Main treats
				// as running without a log.
				return null;
			}
		}
		#endregion
	}
}

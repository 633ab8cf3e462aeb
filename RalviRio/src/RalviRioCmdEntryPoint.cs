/*
 * Runs a command-line launch: it sets up console and certificate checking, asks
 * ClientLauncherLogic for a local client for the server named by switch h, then runs that client
 * and returns its exit code. Any exception is printed and yields exit code 1, and the debug log,
 * if one was opened, is closed in every case.
 */
using System;
using System.Diagnostics;
using System.Net.Security;
using RalviRio.Common;
using RalviRio.Core;

public static class RalviRioCmdEntryPoint
{
	public static int EntryPoint(string[] args_, bool silent)
	{
		var debugLog = RalviRio.ClientLauncher.Program.TryInitializeDebugLog();
		try
		{
			Ansi.Initialize();
			Switches switches = new Switches(args_);
			string serverName = switches.RequireArgument("h");
			var userScopeUniqueID = switches["pkv3"];
			CertificateValidator.InitializeNonInteractive(Policies.CreateFromRegistry(), userScopeUniqueID);

			var logic = new RalviRio.ClientLauncher.ClientLauncherLogic
			{
				RemoteCertificateValidationCallback = CertificateValidator.GetRemoteCertificateValidationCallback(),
				StatusCallback = statusText =>
				{
					Console.WriteLine(statusText);
				}
			};

			var clientPath = logic.ProvideClient(serverName);

			// The client gets "cmd" first, then every original argument re-escaped, the h switch
			// included.
			var nestedArguments = "cmd";
			if (args_.Length != 0)
			{
				nestedArguments += " " + ProcessUtil.EscapeAndQuoteArgumentsIfRequired(args_);
			}
			ProcessStartInfo processStart = new ProcessStartInfo(clientPath, nestedArguments);
			processStart.UseShellExecute = false;
			processStart.CreateNoWindow = silent;
			using (var process = Process.Start(processStart))
			{
				process.WaitForExit();
				return process.ExitCode;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine(e);
			return 1;
		}
		finally
		{
			if (debugLog != null)
			{
				debugLog.Close();
			}
		}
	}
}

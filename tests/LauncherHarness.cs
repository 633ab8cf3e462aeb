using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using RalviRio.ClientLauncher;
using RalviRio.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The stand-in delivery server (stubs/ClientDeliveryServer) on free ports of 127.0.0.1,
	/// serving the stand-in client's folder.
	/// </summary>
	public sealed class DeliveryServer : IDisposable
	{
		public static readonly string OutDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(DeliveryServer).Assembly.Location), ".."));

		private readonly Process process;

		public DeliveryServer(string option = null)
		{
			int tcpPort = FreePort(), httpPort = FreePort();
			TcpName = "127.0.0.1:" + tcpPort;
			HttpName = "http://127.0.0.1:" + httpPort;
			process = Process.Start(new ProcessStartInfo("dotnet", $"\"{OutDir}/ClientDeliveryServer/ClientDeliveryServer.dll\" --folder \"{OutDir}/RalviRioClient\" --tcp-port {tcpPort} --http-port {httpPort} {option}") { UseShellExecute = false, RedirectStandardOutput = true });
			for (string line; (line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("TCP port");)
			{
				if (line.StartsWith("Certificate thumbprint: "))
				{
					Thumbprint = line.Substring("Certificate thumbprint: ".Length);
				}
			}
			process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
		}

		public string TcpName { get; }

		public string HttpName { get; }

		public string Thumbprint { get; private set; }

		public void Dispose()
		{
			if (!process.HasExited)
			{
				process.Kill();
				process.WaitForExit();
			}
		}

		private static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}

	/// <summary>
	/// Each test starts with no launcher settings in the registry, its own local application data
	/// folder, and a file that the stand-in client appends its arguments to.
	/// </summary>
	public abstract class LauncherTest : IDisposable
	{
		protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "launcher-test-" + Guid.NewGuid().ToString("N"));

		protected LauncherTest()
		{
			ClearRegistry();
			Directory.CreateDirectory(DataDir);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDir);
			Environment.SetEnvironmentVariable("RALVIRIO_CLIENT_ARGS_FILE", ArgsFile);
			MSEnv.Initialize();
		}

		protected string ArgsFile => Path.Combine(DataDir, "client-args.txt");

		protected string LauncherDir => Path.Combine(DataDir, "RalviRio Client Launcher");

		protected string[] ClientArgs => File.Exists(ArgsFile) ? File.ReadAllLines(ArgsFile) : new string[0];

		public virtual void Dispose()
		{
			ClearRegistry();
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
			Environment.SetEnvironmentVariable("RALVIRIO_CLIENT_ARGS_FILE", null);
			Directory.Delete(DataDir, true);
		}

		protected static void SetPolicy(string name, object value)
		{
			using (var key = Registry.LocalMachine.CreateSubKey(MSConstants.RegistryRalviRioClientPoliciesKey))
			{
				key.SetValue(name, value);
			}
		}

		private static void ClearRegistry()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\RalviRio", false);
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Policies\RalviRio", false);
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\RalviRio", false);
		}
	}

	/// <summary>
	/// Runs the launcher's dialog on a thread of its own, as Program.Main does or from the given
	/// start, and acts like a user: onTick runs on the dialog's thread while the dialog is up, and
	/// every message box is answered with the button that answer names for its text.
	/// </summary>
	public sealed class DialogRun
	{
		public readonly List<string> Messages = new List<string>();

		public bool Finished { get; private set; }

		public static DialogRun Start(string[] args, Action<ClientLauncherDialog> onTick = null, Func<string, string> answer = null, Action start = null)
		{
			var run = new DialogRun();
			var thread = new Thread(() =>
			{
				var timer = new System.Windows.Forms.Timer { Interval = 100 };
				timer.Tick += (sender, e) => run.Tick(onTick, answer ?? (text => "OK"));
				timer.Start();
				(start ?? (() => Program.Main(args)))();
				timer.Dispose();
				run.Finished = true;
			});
			thread.SetApartmentState(ApartmentState.STA);
			// A dialog that never ends must not keep the test host from ending.
			thread.IsBackground = true;
			thread.Start();
			run.thread = thread;
			return run;
		}

		private Thread thread;

		/// <summary>
		/// Waits for the dialog to end; true when it ended in time. One that did not is closed, so
		/// that it does not stand in the next test's way.
		/// </summary>
		public bool Wait(int seconds = 30)
		{
			if (thread.Join(seconds * 1000))
			{
				return true;
			}
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
				form.BeginInvoke((Action)form.Close);
			}
			return false;
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		private void Tick(Action<ClientLauncherDialog> onTick, Func<string, string> answer)
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
				var text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				if (text != null && form.Visible)
				{
					string message = (string)text.GetValue(form);
					Messages.Add(message);
					string button = answer(message);
					form.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
					return;
				}
			}
			var dialog = Application.OpenForms.OfType<ClientLauncherDialog>().FirstOrDefault();
			if (dialog != null && dialog.Visible && onTick != null)
			{
				// Run outside the tick, so that the timer goes on ticking while a click shows a
				// message box; what a click throws goes where the message loop sends it.
				dialog.BeginInvoke((Action)(() =>
				{
					try
					{
						onTick(dialog);
					}
					catch (Exception exception)
					{
						Application.OnThreadException(exception);
					}
				}));
			}
		}
	}
}

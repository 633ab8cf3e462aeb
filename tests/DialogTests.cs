/*
 * Each test opens ClientLauncherDialog through DialogRun. It passes arguments, a callback invoked
 * on the open dialog at every tick, an answer function that gives the button text for each message
 * box, and optionally its own start routine. It then checks the recorded messages, the status
 * texts and the arguments the started client received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using RalviRio.ClientLauncher;
using RalviRio.Common.Types;
using RalviRio.Controls;
using RalviRio.Core;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The launcher's dialog, run as Program.Main runs it, with the stand-in server and client.
	/// </summary>
	public class DialogTests : LauncherTest
	{
		/// <summary>
		/// xUnit creates a new instance for every test, so each test gets its own DeliveryServer,
		/// which Dispose stops before the base cleanup.
		/// </summary>
		private readonly DeliveryServer server = new DeliveryServer();

		public override void Dispose()
		{
			server.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Polls ClientArgs every 100 ms for up to about 10 s until arguments appear, waits 200 ms
		/// more, and returns whatever is there then, which is empty if no client started.
		/// </summary>
		private string[] WaitForClientArgs()
		{
			for (int i = 0; i < 100 && ClientArgs.Length == 0; i++)
			{
				Thread.Sleep(100);
			}
			Thread.Sleep(200);
			return ClientArgs;
		}

		/// <summary>
		/// Types the server name and clicks Connect on the first tick.
		/// </summary>
		private static Action<ClientLauncherDialog> Connect(string serverName, bool alwaysConnect = false)
		{
			// Captured by the returned lambda, so that later ticks, which keep arriving while the
			// dialog is open, do nothing.
			bool done = false;
			return dialog =>
			{
				if (!done)
				{
					done = true;
					DialogRun.Find<MSTextBox>(dialog, "edtServerName").Text = serverName;
					DialogRun.Find<CheckBox>(dialog, "chkAlwaysConnectToThisServer").Checked = alwaysConnect;
					DialogRun.Find<BrandableButton>(dialog, "btnConnect").PerformClick();
				}
			};
		}

		[Fact]
		public void ConnectInstallsAndStartsTheClientThenCloses()
		{
			var statuses = new List<string>();
			// Null until the first tick, which records the state of the Connect button before
			// anything is typed and starts collecting status texts.
			bool? enabledWhileEmpty = null;
			var connect = Connect(server.HttpName);
			var run = DialogRun.Start(new string[0], dialog =>
			{
				if (enabledWhileEmpty == null)
				{
					enabledWhileEmpty = DialogRun.Find<BrandableButton>(dialog, "btnConnect").Enabled;
					DialogRun.Find<Label>(dialog, "lblStatusText").TextChanged += (sender, e) => statuses.Add(((Label)sender).Text);
				}
				connect(dialog);
			});

			Assert.True(run.Wait());
			Assert.False(enabledWhileEmpty);
			// Empty texts and repeats are dropped, so what remains is the order of the stages the
			// dialog reported.
			Assert.Equal(new[] { "Connecting ...", "Downloading ...", "Disconnecting ...", "Installing ..." }, statuses.Where(s => !string.IsNullOrEmpty(s)).Distinct());
			// The client receives gui, the server name, /a:0, the Production environment and,
			// after /x:, the launcher's own path.
			Assert.Equal(new[] { "gui", "/s:" + server.HttpName, "/a:0", "/env:Production", "/x:" + MSEnv.AppFileName }, WaitForClientArgs());
			Assert.Empty(run.Messages);
		}

		[Fact]
		public void UntrustedCertificateIsPutToTheUser()
		{
			bool asked = false;
			var connect = Connect(server.TcpName);
			var refused = DialogRun.Start(new string[0], dialog =>
			{
				connect(dialog);
				// After the refusal has been answered and Connect is enabled again, the test
				// closes the dialog itself.
				if (asked && DialogRun.Find<BrandableButton>(dialog, "btnConnect").Enabled)
				{
					dialog.Close();
				}
			}, text => { asked = true; return "No"; });
			Assert.True(refused.Wait());
			Assert.Contains(server.Thumbprint, refused.Messages.Single());
			Assert.Empty(ClientArgs);

			// Answering Yes accepts the certificate, and the client then receives the thumbprint
			// after /t:.
			var accepted = DialogRun.Start(new string[0], Connect(server.TcpName), text => "Yes");
			Assert.True(accepted.Wait());
			Assert.Contains("/t:" + server.Thumbprint, WaitForClientArgs());
		}

		[Fact]
		public void KeptServerNameConnectsAtOnceUnlessShiftIsHeld()
		{
			// Connecting with the box checked keeps the server name, so the second run below
			// connects by itself even though it has no callback.
			Assert.True(DialogRun.Start(new string[0], Connect(server.HttpName, alwaysConnect: true)).Wait());
			Assert.Contains("/s:" + server.HttpName, WaitForClientArgs());
			// Clears the recorded arguments so that the next wait sees only the next client's
			// arguments.
			File.Delete(ArgsFile);

			Assert.True(DialogRun.Start(new string[0]).Wait());
			Assert.Contains("/s:" + server.HttpName, WaitForClientArgs());
			File.Delete(ArgsFile);

			string shown = null;
			// With true as the second constructor argument, the dialog shows the kept name without
			// connecting; the test reads the field and closes the dialog.
			var shift = DialogRun.Start(null, dialog => { shown = DialogRun.Find<MSTextBox>(dialog, "edtServerName").Text; dialog.Close(); }, start: () => Application.Run(new ClientLauncherDialog(new string[0], true)));
			Assert.True(shift.Wait());
			Assert.Equal(server.HttpName, shown);
			// Gives a client that should not have started a second to record arguments before the
			// test checks that none were recorded.
			Thread.Sleep(1000);
			Assert.Empty(ClientArgs);
		}

		[Fact]
		public void CommandLineConnectsAtOnceWithTheFieldLocked()
		{
			bool? editable = null;
			Assert.True(DialogRun.Start(new[] { "/connect", server.HttpName }, dialog => editable = editable ?? DialogRun.Find<MSTextBox>(dialog, "edtServerName").Enabled).Wait());
			Assert.Contains("/s:" + server.HttpName, WaitForClientArgs());
			File.Delete(ArgsFile);

			// A ralvirio-client URL with s, u and p first asks the user, naming the server and the
			// account in bold. After Yes, the client receives the account, and the password keeps
			// its blank.
			var url = DialogRun.Start(new[] { "/url", "ralvirio-client:?s=" + Uri.EscapeDataString(server.HttpName) + "&u=anna&p=secret word" }, answer: text => "Yes");
			Assert.True(url.Wait());
			Assert.Equal("A server named <b>" + server.HttpName + "</b> asks for remote access using the account <b>anna</b>. Allow?", url.Messages.Single());
			Assert.Equal(new[] { "/u:anna", "/p:secret word" }, WaitForClientArgs().Where(a => a.StartsWith("/u:") || a.StartsWith("/p:")));

			// A URL with only s and u is refused with a single message.
			var invalid = DialogRun.Start(new[] { "/url", "ralvirio-client:?s=server&u=anna" });
			Assert.True(invalid.Wait());
			Assert.Equal("Invalid URL format.", invalid.Messages.Single());
		}

		[Fact]
		public void GroupPoliciesFixServerLanguageAndSignIn()
		{
			// The policies fix the server, the language, the sign-in type and password
			// remembering, so the run connects with no callback and no questions.
			SetPolicy("ServerName", server.HttpName);
			SetPolicy("Language", "de-AT");
			SetPolicy("Auth", (int)AuthenticationTypes.Windows);
			SetPolicy("RememberPassword", 0);

			var run = DialogRun.Start(new string[0]);
			Assert.True(run.Wait());
			Assert.Empty(run.Messages);
			// /a:1 and /r:0 carry the Auth and RememberPassword policies, and de-AT reaches the
			// client as /l:de.
			Assert.Equal(new[] { "gui", "/s:" + server.HttpName, "/a:1", "/r:0", "/l:de" }, WaitForClientArgs().Take(5));

			// The same kind of URL that the previous test accepted is now refused with the policy
			// message.
			var url = DialogRun.Start(new[] { "/url", "ralvirio-client:?s=" + server.HttpName + "&u=anna&p=secret" });
			Assert.True(url.Wait());
			Assert.Equal("The URL does not conform with group policies in effect.", url.Messages.Single());
		}

		[Fact]
		public void ChosenLanguageRelabelsTheDialogAndIsKept()
		{
			string[] names = null;
			string relabeled = null, atNextStart = null;
			Assert.True(DialogRun.Start(new string[0], dialog =>
			{
				var languages = DialogRun.Find<MSComboBox>(dialog, "cmbLanguage");
				names = languages.Items.Cast<string>().ToArray();
				languages.SelectedIndex = 1;
				// Setting SelectedIndex from code does not raise SelectionChangeCommitted, so its
				// protected raiser is invoked through reflection, as a user's choice would invoke
				// it.
				typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(languages, new object[] { EventArgs.Empty });
				relabeled = DialogRun.Find<BrandableButton>(dialog, "btnConnect").Text;
				dialog.Close();
			}).Wait());
			// A second run with a new dialog shows that the chosen language was kept.
			Assert.True(DialogRun.Start(new string[0], dialog => { atNextStart = DialogRun.Find<BrandableButton>(dialog, "btnConnect").Text; dialog.Close(); }).Wait());

			Assert.Equal(new[] { "English", "Deutsch" }, names);
			Assert.Equal("&Verbinden", relabeled);
			Assert.Equal("&Verbinden", atNextStart);
		}

		[Fact]
		public void CancelWhileDownloadingStopsQuietlyAndCancelThenEndsTheDialog()
		{
			string afterCancel = null;
			bool clicked = false;
			var connect = Connect(server.HttpName);
			var run = DialogRun.Start(new string[0], dialog =>
			{
				var status = DialogRun.Find<Label>(dialog, "lblStatusText");
				var cancel = DialogRun.Find<MSLinkLabel>(dialog, "lblCancel");
				if (!clicked)
				{
					clicked = true;
					// The moment the status reads Downloading, Cancel is clicked and the status
					// text right after that click is recorded.
					status.TextChanged += (sender, e) =>
					{
						if (status.Text == SR.LogicDownloading)
						{
							cancel.PerformClick();
							afterCancel = status.Text;
						}
					};
					connect(dialog);
				}
				else if (afterCancel != null && DialogRun.Find<BrandableButton>(dialog, "btnConnect").Enabled)
				{
					// After the cancelled download, Connect is enabled again, and a second Cancel
					// click then ends the dialog.
					cancel.PerformClick();
				}
			});

			Assert.True(run.Wait());
			Assert.Equal("Cancelling ...", afterCancel);
			Assert.Empty(run.Messages);
			Assert.Empty(ClientArgs);
		}

		[Fact]
		public void BesideTheServerConfigurationTheNameIsLocalhostAndItsLastStartErrorIsShown()
		{
			// An empty RalviRioServerConfig.exe beside the launcher makes the dialog prefill
			// localhost and report the server's last start error from the registry.
			string serverConfig = Path.Combine(MSEnv.AppDir, "RalviRioServerConfig.exe");
			File.WriteAllText(serverConfig, string.Empty);
			try
			{
				using (var key = Registry.LocalMachine.CreateSubKey(MSConstants.RegistryRalviRioServerKey))
				{
					key.SetValue(MSConstants.RegistryRalviRioServerLastStartError, "The port is in use.");
				}
				string shown = null;
				var run = DialogRun.Start(new string[0], dialog =>
				{
					shown = shown ?? DialogRun.Find<MSTextBox>(dialog, "edtServerName").Text;
					dialog.Close();
				}, start: () =>
				{
					using (var dialog = new ClientLauncherDialog(new string[0], false))
					{
						// Connect is clicked as soon as the dialog appears, before any tick can
						// close it.
						dialog.Shown += (sender, e) => DialogRun.Find<BrandableButton>(dialog, "btnConnect").PerformClick();
						Application.Run(dialog);
					}
				}, answer: text => text.StartsWith("Server error details") ? "No" : "OK");
				Assert.True(run.Wait());
				Assert.Equal("localhost", shown);
				Assert.Equal("Server error details: The port is in use.", run.Messages.First());
			}
			finally
			{
				File.Delete(serverConfig);
			}
		}

		[Fact]
		public void ARunWritesTheDebugLogOnceItsFolderExists()
		{
			// The log is written into LauncherDir only when that folder already exists, so the
			// test creates it first.
			Directory.CreateDirectory(LauncherDir);
			Assert.True(DialogRun.Start(new string[0], Connect(server.HttpName)).Wait());
			WaitForClientArgs();
			Assert.Contains("Connecting to server " + server.HttpName + "...", File.ReadAllText(Path.Combine(LauncherDir, "RalviRioClientLauncher.log")));
		}

		[Fact]
		public void HelpOpensItsTopicAndAboutReportsTheServerEdition()
		{
			string bin = Path.Combine(DataDir, "bin"), opened = Path.Combine(DataDir, "opened.txt");
			Directory.CreateDirectory(bin);
			// A shell script named xdg-open is put first on PATH and appends its arguments to
			// opened.txt, so the URL that the help link opens can be read back.
			File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$@\" >> '" + opened + "'\n");
			System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"").WaitForExit();
			Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));

			int step = 0;
			var run = DialogRun.Start(new string[0], dialog =>
			{
				// A click that throws ends the tick, so each click has a tick of its own.
				switch (step++)
				{
				case 0:
					DialogRun.Find<MSLinkLabel>(dialog, "lblHelp").PerformClick();
					break;
				case 1:
					DialogRun.Find<MSLinkLabel>(dialog, "lblAbout").PerformClick();
					break;
				default:
					dialog.Close();
					break;
				}
			});
			Assert.True(run.Wait());
			// On the default Server edition, the About link reports Invalid Product in a message
			// box.
			Assert.Contains("Invalid Product", run.Messages);
			// The help link's opener runs as a separate process, and this wait gives it time to
			// write the file.
			Thread.Sleep(1000);
			Assert.EndsWith("/help/gsta_login", File.ReadAllLines(opened).Last());
		}

		[Fact]
		public void WhitelabelBrandingHidesTheLinksAndTheHeader()
		{
			bool linksShown = true, headerShown = true;
			// The edition is process-wide static state, so it is reset in finally for the tests
			// that follow.
			MSEnv.ProductType = ProductType.ServiceProviderEdition;
			try
			{
				Assert.True(DialogRun.Start(null, dialog =>
				{
					linksShown = DialogRun.Find<Panel>(dialog, "pnlLinks").Visible;
					headerShown = DialogRun.Find<PictureBox>(dialog, "picLauncherDialogHeader").Visible;
					dialog.Close();
				}, start: () => Application.Run(new ClientLauncherDialog(new string[0], false))).Wait());
			}
			finally
			{
				MSEnv.ProductType = ProductType.Server;
			}
			Assert.False(linksShown);
			Assert.False(headerShown);
		}
	}
}

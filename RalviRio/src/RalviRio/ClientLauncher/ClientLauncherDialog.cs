/*
 * Shows a connect dialog that settles on a server, fetches a client program for it on a worker
 * thread, then starts that program with a built command line and closes. The constructor picks the
 * server in this order: group policy, a "/url" or "/connect" argument, the saved per-user registry
 * value, then "localhost" when the server configuration tool sits beside the app. DoConnect
 * creates a ClientLauncherLogic and a thread running ThreadStart. ThreadStart passes its result
 * back to the UI thread, where ThreadCompleted launches the program or reports the error. UpdateUI
 * derives every control's state from _thread, _logic, policies and _cmdServerName, so it must run
 * after any of them changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using RalviRio.Common;
using RalviRio.Common.Dialogs;
using RalviRio.Common.Types;
using RalviRio.Controls;
using RalviRio.Core;

using Microsoft.Win32;

namespace RalviRio.ClientLauncher
{
	[LogicalTag("gsta_login")]
	public class ClientLauncherDialog : Form
	{
		public ClientLauncherDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Policies must load before the certificate validator and the language setup use them. A
		/// malformed or non-conforming URL throws, and declining the confirmation throws
		/// OperationCanceledException, so the caller must handle both.
		/// </summary>
		public ClientLauncherDialog(string[] args, bool ignoreAlwaysConnectToThisServerUserSetting) : this()
		{
			// The checkbox and the progress indicator share one spot, because UpdateUI shows the
			// checkbox only when idle and the indicator only while connecting.
			this.chkAlwaysConnectToThisServer.Location = this.picProgressIndicator.Location;

			this.policies = Policies.CreateFromRegistry();
			CertificateValidator.InitializeInteractive(this.policies, null, () => this);

			// A language policy of "(System)" follows the current thread's UI culture name, and
			// any other value is passed on as it stands.
			LanguageSettings.InitializeCulture((this.policies.Language == "(System)") ? Thread.CurrentThread.CurrentUICulture.Name : this.policies.Language);
			this.cmbLanguage.DataSource = LanguageSettings.LanguageNames;
			this.cmbLanguage.Text = LanguageSettings.DefaultUILanguage;
			this.Localize();

			this.ApplyBranding();

			this._cmdServerName = null;
			this._cmdUserName = null;
			this._cmdPassword = null;

			// The text after the prefix is parsed as a query string. For example,
			// "ralvirio-client:s=srv&u=bob&p=x" yields server "srv", user "bob" and password "x",
			// and all three must normalize to non-null.
			if (args != null && args.Length == 2 && args[0] == "/url")
			{
				var url = StringUtil.Normalize(args[1]);
				if (url != null)
				{
					if (!url.StartsWith("ralvirio-client:", StringComparison.OrdinalIgnoreCase))
					{
						throw new Exception("Invalid URL format.");
					}

					var nameValues = System.Web.HttpUtility.ParseQueryString(url.Substring("ralvirio-client:".Length));
					this._cmdServerName = StringUtil.Normalize(nameValues["s"]);
					this._cmdUserName = StringUtil.Normalize(nameValues["u"]);
					this._cmdPassword = StringUtil.Normalize(nameValues["p"]);

					if (this._cmdServerName == null || this._cmdUserName == null || this._cmdPassword == null)
					{
						throw new Exception("Invalid URL format.");
					}

					// && binds tighter than ||, so the URL is rejected when a policy server
					// differs from it, or whenever policy demands Windows authentication, whatever
					// the server.
					if (this.policies.ServerName != null && this._cmdServerName != this.policies.ServerName || this.policies.Auth == AuthenticationTypes.Windows)
					{
						throw new Exception("The URL does not conform with group policies in effect.");
					}

					if (MessageBox.Show(this, SR.ClientUrlConfirm(this._cmdServerName, this._cmdUserName), "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
					{
						throw new OperationCanceledException();
					}
				}
			}

			// "/connect" supplies only a server name, with no credentials. Because both branches
			// test args[0], at most one of them applies.
			if (args != null && args.Length == 2 && args[0] == "/connect")
			{
				var url = StringUtil.Normalize(args[1]);
				if (url != null)
				{
					this._cmdServerName = url;

					if (this.policies.ServerName != null && this._cmdServerName != this.policies.ServerName)
					{
						throw new Exception("The specified server name does not conform with group policies in effect.");
					}
				}
			}

			// A policy server overrides the command-line one, and either of them makes the dialog
			// connect as soon as it is shown.
			var serverName = this.policies.ServerName ?? this._cmdServerName;
			var alwaysConnectToThisServer = serverName != null;

			// The registry is read only when neither policy nor the command line set a server.
			// Saved host "srv" with flag "1" and ignoreAlwaysConnectToThisServerUserSetting false
			// gives text "srv" and an automatic connect.
			if (serverName == null)
			{
				using (var key = Registry.CurrentUser.OpenSubKey(MSConstants.RegistryRalviRioLoginKey))
				{
					if (key != null)
					{
						serverName = StringUtil.Normalize((string)key.GetValue(MSConstants.RegistryRalviRioLoginHostname, null));
						if (serverName != null)
						{
							var regValue = !ignoreAlwaysConnectToThisServerUserSetting && StringUtil.Normalize((string)key.GetValue(MSConstants.RegistryRalviRioLoginAlwaysConnectToThisServer)) == "1";
							this.chkAlwaysConnectToThisServer.Checked = regValue;
							alwaysConnectToThisServer = regValue;
						}
					}
				}
			}

			// This fallback fills in "localhost" but leaves the auto-connect flag false.
			if (serverName == null)
			{
				if (File.Exists(Path.Combine(MSEnv.AppDir, "RalviRioServerConfig.exe")))
				{
					serverName = "localhost";
				}
			}

			this.edtServerName.Text = serverName;
			// Connecting waits for Shown, so the window is visible before any message box or
			// progress appears.
			this._connectImmediatelyOnFormShown = alwaysConnectToThisServer;
			this.UpdateUI();
		}

		private void ClientLauncherDialog_Shown(object sender, EventArgs e)
		{
			this.edtServerName.Focus();
			// Puts the caret after the existing text, with nothing selected.
			this.edtServerName.SelectionStart = (this.edtServerName.Text != null) ? this.edtServerName.Text.Length : 0;
			this.edtServerName.SelectionLength = 0;

			if (this._connectImmediatelyOnFormShown)
			{
				// The flag is cleared first so that the automatic connect happens only once.
				this._connectImmediatelyOnFormShown = false;
				this.DoConnect();
			}
		}

		private void Localize()
		{
			// The Professional edition puts its full app name in the title, and every other
			// edition uses the generic product name.
			this.Text = SR.DialogTitle(MSEnv.ProductType == ProductType.ProfessionalEdition ? MSEnv.GetFullAppName(false) : SR.GenericProductName);
			this.chkAlwaysConnectToThisServer.Text = SR.DialogAlwaysConnectToThisServer;
			this.btnConnect.Text = SR.DialogConnect;
			this.lblCancel.Text = SR.DialogCancel;
			this.edtServerName.CueBanner = SR.DialogServerName;

			this.lblHelp.Text = SR.DialogHelp;
			this.lblAbout.Text = SR.DialogAbout;
		}

		private void ApplyBranding()
		{
			// The Service Provider edition uses its branded header image. Without one, it hides
			// the header and shrinks the form by the header's height, and it always hides the
			// Help/About links.
			if (MSEnv.ProductType == ProductType.ServiceProviderEdition)
			{
				if (MSEnv.ClientBranding.LoginHeaderImage != null)
				{
					this.picLauncherDialogHeader.Image = MSEnv.ClientBranding.LoginHeaderImage;
				}
				else
				{
					this.picLauncherDialogHeader.Visible = false;
					this.Height -= this.picLauncherDialogHeader.Height;
				}

				this.pnlLinks.Visible = false;
			}

			// The default highlight colour is used unless the branding supplies one.
			var linkColor = MSEnv.DefaultHighlightColor;
			if (MSEnv.ClientBranding.HighlightColor != null)
			{
				linkColor = (Color)MSEnv.ClientBranding.HighlightColor;
			}

			this.icoServername.HighlightColor = linkColor;
			this.lblCancel.LinkColor = linkColor;
			this.lblCancel.ActiveLinkColor = linkColor;
			this.pnlButtons.SeparatorColor = MSEnv.VeryLightGrey;
		}

		private void UpdateUI()
		{
			// A language fixed by policy stays locked, and all inputs are locked while a
			// connection runs.
			this.cmbLanguage.Enabled = this._thread == null && this.policies.Language == null;

			this.lblHelp.Enabled = this._thread == null;
			this.lblAbout.Enabled = this._thread == null;

			// The server box is editable only when neither policy nor the command line fixed the
			// server.
			this.edtServerName.Enabled = this._thread == null && this.policies.ServerName == null && this._cmdServerName == null;
			this.edtServerName.BackColor = this.edtServerName.Enabled ? SystemColors.Window : Color.White;

			this.chkAlwaysConnectToThisServer.Enabled = this._thread == null && this.policies.ServerName == null && this._cmdServerName == null;
			// This only ever sets the checkbox, never clears it, so a policy server forces it
			// checked.
			this.chkAlwaysConnectToThisServer.Checked = this.chkAlwaysConnectToThisServer.Checked || (this.policies.ServerName != null);
			this.chkAlwaysConnectToThisServer.Visible = this._thread == null;

			this.picProgressIndicator.Visible = this._thread != null;

			// After a cancel request, the cancelling text replaces the last status from the
			// worker.
			if (this._logic != null && this._logic.CancellationRequested)
			{
				this.lblStatusText.Text = SR.DialogStatusCancelling;
			}
			else
			{
				this.lblStatusText.Text = this._statusText;
			}
			this.lblStatusText.Visible = this._thread != null;

			this.btnConnect.Enabled = this._thread == null && this.edtServerName.Text.Trim().Length > 0;
			// The cancel link is disabled once cancellation is requested, so it is not requested
			// twice.
			this.lblCancel.Enabled = this._logic == null || !this._logic.CancellationRequested;
		}

		private void ClientLauncherDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing is refused while the worker runs and only requests cancellation. The form
			// closes later through ThreadCompleted or a second close.
			e.Cancel = this._thread != null;

			if (this._logic != null)
			{
				this._logic.CancelAsync();
				this.UpdateUI();
			}
		}

		private void DoConnect()
		{
			this.Refresh();

			var newHostname = this.edtServerName.Text.Trim();
			if (newHostname.Length == 0)
			{
				return;
			}

			// Only a server the user typed is saved. Policy and command-line servers never
			// overwrite the stored host or flag.
			if (this.policies?.ServerName == null && this._cmdServerName == null)
			{
				using (var key = Registry.CurrentUser.CreateSubKey(MSConstants.RegistryRalviRioLoginKey))
				{
					key.SetValue(MSConstants.RegistryRalviRioLoginHostname, newHostname);
					key.SetValue(MSConstants.RegistryRalviRioLoginAlwaysConnectToThisServer, this.chkAlwaysConnectToThisServer.Checked ? "1" : "0");
				}
			}

			// For a local server, any last-start error recorded in the 32-bit HKLM view is shown.
			// Read failures are ignored, and the connection goes ahead whatever the user answers.
			if (newHostname == "localhost" && File.Exists(Path.Combine(MSEnv.AppDir, "RalviRioServerConfig.exe")))
			{
				var strLastStartError = (string)null;
				try
				{
					strLastStartError = StringUtil.Normalize(Registry2.GetStringValue(RegistryHive.LocalMachine, MSConstants.RegistryRalviRioServerKey, MSConstants.RegistryRalviRioServerLastStartError, RegistryView.Registry32));
				}
				catch
				{
				}

				if (strLastStartError != null)
				{
					if (MessageBox.Show(this, SR.ServerLastStartError(strLastStartError), "RalviRio Client", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
					{
						using (var process = Process.Start(new ProcessStartInfo(Path.Combine(MSEnv.AppDir, "RalviRioServerConfig.exe")) { UseShellExecute = true })) { }
					}
				}
			}

			// A fresh logic object is made for each attempt. Its status callback fires on the
			// worker thread, so it is marshalled to the UI thread and repaints only when the text
			// changes.
			this._logic = new ClientLauncherLogic();
			this._logic.RemoteCertificateValidationCallback = CertificateValidator.GetRemoteCertificateValidationCallback();
			this._logic.StatusCallback = (newStatusText) =>
			{
				ReflectionUtil.SynchronizeInvoke(this, () =>
				{
					if (this._statusText != newStatusText)
					{
						this._statusText = newStatusText;
						this.UpdateUI();
					}
				});
			};
			this._statusText = null;

			// The worker inherits both cultures so that its status strings match the dialog's
			// language. _thread is set before UpdateUI so the busy state shows before work starts.
			this._thread = new Thread(ThreadStart);
			this._thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
			this._thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

			this.UpdateUI();
			this._thread.Start(newHostname);
		}

		private void btnConnect_Click(object sender, EventArgs e)
		{
			this.DoConnect();
		}

		private void ThreadStart(object serverName_)
		{
			var path = (string)null;
			var exception = (Exception)null;

			try
			{
				path = this._logic.ProvideClient((string)serverName_);
			}
			catch (Exception exc)
			{
				Log.Exception("ClientLauncherDialog.ThreadStart", exc);
				// A certificate validation failure recorded by the validator is reported instead
				// of the wrapping exception.
				exception = CertificateValidator.LastCaughtCertificateValidationException ?? exc;
			}

			ReflectionUtil.SynchronizeInvoke(this, () =>
			{
				// CancellationRequested must be read before _logic is cleared. Clearing both
				// fields re-enables the UI and lets the form close.
				var cancellationRequested = this._logic.CancellationRequested;

				this._thread = null;
				this._logic = null;

				this.ThreadCompleted(path, exception, cancellationRequested);
			});
		}

		private void ThreadCompleted(string path, Exception exception, bool cancellationRequested)
		{
			try
			{
				this.UpdateUI();

				// Rethrowing sends worker failures down the same catch path as launch failures.
				if (exception != null)
				{
					throw exception;
				}

				var commandLine = new List<string>();
				commandLine.Add("gui");
				commandLine.Add("/s:" + StringUtil.Normalize(this.edtServerName.Text));
				// For example, server "srv" with auth value 2 gives "gui /s:srv /a:2", followed by
				// the optional switches, "/env:" and "/x:".
				commandLine.Add("/a:" + ((int)this.policies.Auth).ToString(CultureInfo.InvariantCulture));
				if (this._cmdUserName != null && this._cmdPassword != null)
				{
					commandLine.Add("/u:" + this._cmdUserName);
					commandLine.Add("/p:" + this._cmdPassword);
				}
				if (this.policies.RememberPassword != null)
				{
					commandLine.Add("/r:" + (this.policies.RememberPassword.Value ? "1" : "0"));
				}
				// A thumbprint is passed only when the user accepted it explicitly, not when it
				// was accepted implicitly.
				if (CertificateValidator.ThumbprintImplicitlyAccepted == false && CertificateValidator.AcceptedThumbprint != null)
				{
					commandLine.Add("/t:" + CertificateValidator.AcceptedThumbprint);
				}
				if (this.policies.Language != null)
				{
					commandLine.Add("/l:" + LanguageSettings.DefaultUILanguageCode);
				}
				commandLine.Add("/env:" + MSEnv.WebsiteEnvironment.ToString());
				commandLine.Add("/x:" + MSEnv.AppFileName);
				Process.Start(new ProcessStartInfo(path, ProcessUtil.EscapeAndQuoteArgumentsIfRequired(commandLine.ToArray())) { UseShellExecute = false, CreateNoWindow = true });
				this.Close();
			}
			catch (Exception exc)
			{
				Log.Exception("ClientLauncherDialog.ThreadCompleted", exc);

				var showException = false;

				// An ExceptionBase is shown unless already handled. Other exceptions are hidden
				// when they are cancellations or the user had asked to cancel.
				var exceptionBase = exc as ExceptionBase;
				if (exceptionBase != null)
				{
					showException = !exceptionBase.Handled;
				}
				else
				{
					showException = (exc as OperationCanceledException == null) && (cancellationRequested == false);
				}

				if (showException)
				{
					Program.HandleException(exc);
				}

				// A server fixed by policy or the command line cannot be edited, so the dialog
				// closes. Otherwise it stays open for another try.
				if (this.policies.ServerName != null || this._cmdServerName != null)
				{
					this.Close();
				}
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// While a connection runs, this only requests cancellation, and ThreadCompleted
			// finishes the cleanup.
			if ((this._thread != null) && (this._logic != null))
			{
				this._logic.CancelAsync();
				this.UpdateUI();
			}
			else
			{
				this.Close();
			}
		}

		private void cmbLanguage_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// The chosen language takes effect immediately, relabels the dialog and is saved for
			// the next start.
			LanguageSettings.DefaultUILanguage = this.cmbLanguage.Text;
			this.Localize();
			LanguageSettings.WriteToRegistry();
		}

		private void edtServerName_TextChanged(object sender, EventArgs e)
		{
			this.UpdateUI();
		}

		private void lblCancel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if ((this._thread != null) && (this._logic != null))
			{
				this._logic.CancelAsync();
				this.UpdateUI();
			}
			else
			{
				this.Close();
			}
		}

		private void lblHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MSUtil.ProcessHelpRequest(this);
		}

		private void lblAbout_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The About link works only in the Professional edition and throws in every other.
			if (MSEnv.ProductType != ProductType.ProfessionalEdition)
			{
				throw new Exception("Invalid Product");
			}

			HtmlViewerDialog.ShowDialog(this, MSEnv.GetProductAboutHtml(), 2.0f, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.pnlButtons = new MSPanel();
			this.pnlLinks = new Panel();
			this.lblHelp = new MSLinkLabel();
			this.lblSpacer = new Label();
			this.lblAbout = new MSLinkLabel();
			this.cmbLanguage = new MSComboBox();
			this.pnlServername = new Panel();
			this.icoServername = new BrandableIcon();
			this.lineServerName = new Line();
			this.lblCancel = new MSLinkLabel();
			this.chkAlwaysConnectToThisServer = new CheckBox();
			this.lblStatusText = new Label();
			this.picProgressIndicator = new PictureBox();
			this.btnConnect = new BrandableButton();
			this.edtServerName = new MSTextBox();
			this.picLauncherDialogHeader = new PictureBox();
			this.pnlButtons.SuspendLayout();
			this.pnlLinks.SuspendLayout();
			this.pnlServername.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.picProgressIndicator).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.picLauncherDialogHeader).BeginInit();
			this.SuspendLayout();
			//
			// pnlButtons
			//
			this.pnlButtons.BackColor = SystemColors.Window;
			this.pnlButtons.Controls.Add(this.pnlLinks);
			this.pnlButtons.Controls.Add(this.cmbLanguage);
			this.pnlButtons.Dock = DockStyle.Bottom;
			this.pnlButtons.Location = new Point(0, 218);
			this.pnlButtons.Margin = new Padding(2);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.SeparatorColor = null;
			this.pnlButtons.Size = new Size(410, 42);
			this.pnlButtons.TabIndex = 1;
			//
			// pnlLinks
			//
			this.pnlLinks.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.pnlLinks.Controls.Add(this.lblHelp);
			this.pnlLinks.Controls.Add(this.lblSpacer);
			this.pnlLinks.Controls.Add(this.lblAbout);
			this.pnlLinks.Location = new Point(230, 16);
			this.pnlLinks.Name = "pnlLinks";
			this.pnlLinks.Size = new Size(167, 18);
			this.pnlLinks.TabIndex = 19;
			//
			// lblHelp
			//
			this.lblHelp.ActiveLinkColor = Color.FromArgb(114, 114, 114);
			this.lblHelp.AutoSize = true;
			this.lblHelp.Cursor = Cursors.Hand;
			this.lblHelp.DisabledLinkColor = Color.FromArgb(114, 114, 114);
			this.lblHelp.Dock = DockStyle.Right;
			this.lblHelp.ForeColor = Color.FromArgb(114, 114, 114);
			this.lblHelp.ImageAlign = ContentAlignment.MiddleRight;
			this.lblHelp.LinkBehavior = LinkBehavior.NeverUnderline;
			this.lblHelp.LinkColor = Color.FromArgb(114, 114, 114);
			this.lblHelp.Location = new Point(76, 0);
			this.lblHelp.Name = "lblHelp";
			this.lblHelp.Size = new Size(36, 13);
			this.lblHelp.TabIndex = 1;
			this.lblHelp.TabStop = true;
			this.lblHelp.Text = "[Help]";
			this.lblHelp.VisitedLinkColor = Color.FromArgb(114, 114, 114);
			this.lblHelp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lblHelp_LinkClicked);
			//
			// lblSpacer
			//
			this.lblSpacer.AutoSize = true;
			this.lblSpacer.BackColor = Color.Transparent;
			this.lblSpacer.Dock = DockStyle.Right;
			this.lblSpacer.ForeColor = Color.FromArgb(114, 114, 114);
			this.lblSpacer.Location = new Point(112, 0);
			this.lblSpacer.Name = "lblSpacer";
			this.lblSpacer.Size = new Size(11, 13);
			this.lblSpacer.TabIndex = 1;
			this.lblSpacer.Text = "|";
			this.lblSpacer.TextAlign = ContentAlignment.TopCenter;
			//
			// lblAbout
			//
			this.lblAbout.ActiveLinkColor = Color.FromArgb(114, 114, 114);
			this.lblAbout.AutoSize = true;
			this.lblAbout.DisabledLinkColor = Color.FromArgb(114, 114, 114);
			this.lblAbout.Dock = DockStyle.Right;
			this.lblAbout.ForeColor = Color.FromArgb(114, 114, 114);
			this.lblAbout.ImageAlign = ContentAlignment.MiddleLeft;
			this.lblAbout.LinkBehavior = LinkBehavior.NeverUnderline;
			this.lblAbout.LinkColor = Color.FromArgb(114, 114, 114);
			this.lblAbout.Location = new Point(123, 0);
			this.lblAbout.Name = "lblAbout";
			this.lblAbout.Size = new Size(44, 13);
			this.lblAbout.TabIndex = 2;
			this.lblAbout.TabStop = true;
			this.lblAbout.Text = "[About]";
			this.lblAbout.VisitedLinkColor = Color.FromArgb(114, 114, 114);
			this.lblAbout.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lblAbout_LinkClicked);
			//
			// cmbLanguage
			//
			this.cmbLanguage.ApplyWebStyle = true;
			this.cmbLanguage.DrawMode = DrawMode.OwnerDrawFixed;
			this.cmbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbLanguage.FormattingEnabled = true;
			this.cmbLanguage.Location = new Point(18, 11);
			this.cmbLanguage.Name = "cmbLanguage";
			this.cmbLanguage.Size = new Size(100, 22);
			this.cmbLanguage.TabIndex = 0;
			this.cmbLanguage.SelectionChangeCommitted += new EventHandler(this.cmbLanguage_SelectionChangeCommitted);
			//
			// pnlServername
			//
			this.pnlServername.BackColor = SystemColors.Window;
			this.pnlServername.Controls.Add(this.icoServername);
			this.pnlServername.Controls.Add(this.lineServerName);
			this.pnlServername.Controls.Add(this.lblCancel);
			this.pnlServername.Controls.Add(this.chkAlwaysConnectToThisServer);
			this.pnlServername.Controls.Add(this.lblStatusText);
			this.pnlServername.Controls.Add(this.picProgressIndicator);
			this.pnlServername.Controls.Add(this.btnConnect);
			this.pnlServername.Controls.Add(this.edtServerName);
			this.pnlServername.Dock = DockStyle.Fill;
			this.pnlServername.Location = new Point(0, 81);
			this.pnlServername.Name = "pnlServername";
			this.pnlServername.Size = new Size(410, 137);
			this.pnlServername.TabIndex = 0;
			//
			// icoServername
			//
			this.icoServername.HighlightColor = Color.FromArgb(17, 27, 88);
			this.icoServername.Location = new Point(18, 27);
			this.icoServername.Margin = new Padding(0);
			this.icoServername.Name = "icoServername";
			this.icoServername.Shape = RalviRio.Resources.Icons.GlobeShape16;
			this.icoServername.Size = new Size(16, 16);
			this.icoServername.TabIndex = 26;
			this.icoServername.TabStop = false;
			//
			// lineServerName
			//
			this.lineServerName.Location = new Point(42, 47);
			this.lineServerName.Margin = new Padding(2);
			this.lineServerName.Name = "lineServerName";
			this.lineServerName.PenColor = Color.FromArgb(229, 229, 229);
			this.lineServerName.PenTexture = null;
			this.lineServerName.Size = new Size(350, 2);
			this.lineServerName.TabIndex = 25;
			this.lineServerName.TabStop = false;
			//
			// lblCancel
			//
			this.lblCancel.ActiveLinkColor = Color.FromArgb(17, 27, 88);
			this.lblCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.lblCancel.DisabledLinkColor = Color.FromArgb(17, 27, 88);
			this.lblCancel.LinkBehavior = LinkBehavior.NeverUnderline;
			this.lblCancel.LinkColor = Color.FromArgb(17, 27, 88);
			this.lblCancel.Location = new Point(186, 87);
			this.lblCancel.Name = "lblCancel";
			this.lblCancel.Size = new Size(108, 13);
			this.lblCancel.TabIndex = 3;
			this.lblCancel.TabStop = true;
			this.lblCancel.Text = "[Cancel]";
			this.lblCancel.TextAlign = ContentAlignment.MiddleRight;
			this.lblCancel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lblCancel_LinkClicked);
			//
			// chkAlwaysConnectToThisServer
			//
			this.chkAlwaysConnectToThisServer.AutoSize = true;
			this.chkAlwaysConnectToThisServer.Location = new Point(40, 98);
			this.chkAlwaysConnectToThisServer.Name = "chkAlwaysConnectToThisServer";
			this.chkAlwaysConnectToThisServer.Size = new Size(176, 17);
			this.chkAlwaysConnectToThisServer.TabIndex = 1;
			this.chkAlwaysConnectToThisServer.Text = "[Always connect to this server]";
			this.chkAlwaysConnectToThisServer.UseVisualStyleBackColor = true;
			//
			// lblStatusText
			//
			this.lblStatusText.AutoSize = true;
			this.lblStatusText.Location = new Point(64, 57);
			this.lblStatusText.Name = "lblStatusText";
			this.lblStatusText.Size = new Size(71, 13);
			this.lblStatusText.TabIndex = 22;
			this.lblStatusText.Text = "[Status Text]";
			//
			// picProgressIndicator
			//
			this.picProgressIndicator.Image = RalviRio.Resources.Images.ProgressIndicator;
			this.picProgressIndicator.Location = new Point(42, 56);
			this.picProgressIndicator.Name = "picProgressIndicator";
			this.picProgressIndicator.Size = new Size(16, 16);
			this.picProgressIndicator.SizeMode = PictureBoxSizeMode.Zoom;
			this.picProgressIndicator.TabIndex = 21;
			this.picProgressIndicator.TabStop = false;
			//
			// btnConnect
			//
			this.btnConnect.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnConnect.Cursor = Cursors.Hand;
			this.btnConnect.FlatStyle = FlatStyle.Flat;
			this.btnConnect.Location = new Point(307, 78);
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new Size(85, 33);
			this.btnConnect.TabIndex = 2;
			this.btnConnect.Text = "[Connect]";
			this.btnConnect.UseVisualStyleBackColor = true;
			this.btnConnect.Click += new EventHandler(this.btnConnect_Click);
			//
			// edtServerName
			//
			this.edtServerName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.edtServerName.BackColor = SystemColors.Window;
			this.edtServerName.BorderStyle = BorderStyle.None;
			this.edtServerName.CueBanner = "[ServerName]";
			this.edtServerName.CueBannerShowWhenFocused = true;
			this.edtServerName.Location = new Point(43, 28);
			this.edtServerName.Name = "edtServerName";
			this.edtServerName.Size = new Size(347, 14);
			this.edtServerName.TabIndex = 0;
			this.edtServerName.TextChanged += new EventHandler(this.edtServerName_TextChanged);
			//
			// picLauncherDialogHeader
			//
			this.picLauncherDialogHeader.Dock = DockStyle.Top;
			this.picLauncherDialogHeader.Image = RalviRio.Resources.Images.LoginDialogHeader;
			this.picLauncherDialogHeader.Location = new Point(0, 0);
			this.picLauncherDialogHeader.Name = "picLauncherDialogHeader";
			this.picLauncherDialogHeader.Size = new Size(410, 81);
			this.picLauncherDialogHeader.SizeMode = PictureBoxSizeMode.Zoom;
			this.picLauncherDialogHeader.TabIndex = 21;
			this.picLauncherDialogHeader.TabStop = false;
			//
			// ClientLauncherDialog
			//
			this.AcceptButton = this.btnConnect;
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = SystemColors.Window;
			this.CancelButton = this.lblCancel;
			this.ClientSize = new Size(410, 260);
			this.Controls.Add(this.pnlServername);
			this.Controls.Add(this.picLauncherDialogHeader);
			this.Controls.Add(this.pnlButtons);
			this.Font = new Font("Tahoma", 8.25F);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ClientLauncherDialog";
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "[Connect to E-mail Archive]";
			this.FormClosing += new FormClosingEventHandler(this.ClientLauncherDialog_FormClosing);
			this.Shown += new EventHandler(this.ClientLauncherDialog_Shown);
			this.pnlButtons.ResumeLayout(false);
			this.pnlLinks.ResumeLayout(false);
			this.pnlLinks.PerformLayout();
			this.pnlServername.ResumeLayout(false);
			this.pnlServername.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.picProgressIndicator).EndInit();
			((System.ComponentModel.ISupportInitialize)this.picLauncherDialogHeader).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// _thread is non-null exactly while a connection attempt runs. DoConnect sets it and
		/// ThreadStart's UI-thread callback clears it.
		/// </summary>
		private System.Threading.Thread _thread;
		private bool _connectImmediatelyOnFormShown;
		private Policies policies;
		/// <summary>
		/// A non-null _cmdServerName means the server came from the command line, which locks the
		/// server input as a policy server does.
		/// </summary>
		private string _cmdServerName;
		private string _cmdUserName;
		/// <summary>
		/// Set only by "/url". User and password are passed on as "/u:" and "/p:" only when both
		/// are present.
		/// </summary>
		private string _cmdPassword;

		ClientLauncherLogic _logic;
		string _statusText;

		private System.ComponentModel.IContainer components;
		private MSPanel pnlButtons;
		private MSComboBox cmbLanguage;
		private Panel pnlServername;
		private CheckBox chkAlwaysConnectToThisServer;
		private Label lblStatusText;
		private PictureBox picProgressIndicator;
		private BrandableButton btnConnect;
		private MSTextBox edtServerName;
		private PictureBox picLauncherDialogHeader;
		private MSLinkLabel lblCancel;
		private Line lineServerName;
		private Panel pnlLinks;
		private MSLinkLabel lblHelp;
		private Label lblSpacer;
		private MSLinkLabel lblAbout;
		private BrandableIcon icoServername;
	}
}

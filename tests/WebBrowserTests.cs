/*
 * Calls the WebBrowser's sink methods directly, as the COM control would. It checks that handler
 * results flow back through the ref arguments and that command state drives CanGoBack and
 * CanGoForward. It also checks that calls made before the control exists throw.
 */
using System;
using MelmeRio.WebBrowser;
using Xunit;
using AxHost = System.Windows.Forms.AxHost;

namespace Tests
{
	public class WebBrowserTests
	{
		[Fact]
		public void HandlerCancelReachesCaller()
		{
			using (WebBrowser b = new WebBrowser())
			{
				// Every cancellable event has a handler that sets Cancel, so each ref cancel must
				// come back true.
				b.BeforeNavigate += (s, e) => e.Cancel = true;
				b.NewWindow += (s, e) => e.Cancel = true;
				b.BeforeNavigate2 += (s, e) => e.Cancel = true;
				b.FileDownload += (s, e) => e.Cancel = true;
				b.NavigateError += (s, e) => e.Cancel = true;
				b.NewWindow2 += (s, e) => e.Cancel = true;
				b.WindowClosing += (s, e) => e.Cancel = true;
				object post = null, disp = null;
				bool c1 = false, c2 = false, c3 = false, c4 = false, c5 = false, c6 = false, c7 = false;

				b.RaiseBeforeNavigate("about:blank", 0, null, ref post, null, ref c1);
				b.RaiseNewWindow(null, ref c2);
				b.RaiseBeforeNavigate2(null, "about:blank", 0, null, ref post, null, ref c3);
				b.RaiseFileDownload(ref c4);
				b.RaiseNavigateError(null, "about:blank", null, 404, ref c5);
				b.RaiseNewWindow2(ref disp, ref c6);
				b.RaiseWindowClosing(false, ref c7);

				Assert.Equal(new[] { true, true, true, true, true, true, true }, new[] { c1, c2, c3, c4, c5, c6, c7 });
			}
		}

		[Fact]
		public void NewWindow2DispatchIsHandedBack()
		{
			using (WebBrowser b = new WebBrowser())
			{
				object host = new object();
				b.NewWindow2 += (s, e) => e.Dispatch = host;
				object disp = null;
				bool cancel = false;

				b.RaiseNewWindow2(ref disp, ref cancel);

				// The Dispatch that the NewWindow2 handler set is written back into the ref disp
				// argument, while cancel stays false.
				Assert.Same(host, disp);
				Assert.False(cancel);
			}
		}

		[Fact]
		public void CommandStateChangeUpdatesHistoryFlags()
		{
			using (WebBrowser b = new WebBrowser())
			{
				b.RaiseCommandStateChange((int)CommandStateChangeConstants.Back, true);
				Assert.True(b.CanGoBack);
				Assert.False(b.CanGoForward);

				b.RaiseCommandStateChange((int)CommandStateChangeConstants.Forward, true);
				// An unknown command id, here -1, leaves both flags as they were.
				b.RaiseCommandStateChange(-1, false);
				Assert.True(b.CanGoBack);
				Assert.True(b.CanGoForward);

				// Back and Forward are tracked separately, so disabling Back leaves Forward
				// enabled.
				b.RaiseCommandStateChange((int)CommandStateChangeConstants.Back, false);
				Assert.False(b.CanGoBack);
				Assert.True(b.CanGoForward);
			}
		}

		/// <summary>
		/// Overrides ExecWB to record pvaIn instead of calling the browser, so ShowPrintDialog can
		/// run without a created control.
		/// </summary>
		private class PrintRecorder : WebBrowser
		{
			public object PrintInput;

			public override void ExecWB(Command command, CommandOptions options, ref object pvaIn, ref object pvaOut)
			{
				PrintInput = pvaIn;
			}
		}

		[Fact]
		public void PrintDialogHandsOnHeaderAndFooter()
		{
			using (PrintRecorder b = new PrintRecorder())
			{
				b.ShowPrintDialog("Head", "Foot");

				Assert.Equal(new object[] { "Head", "Foot" }, b.PrintInput);
			}
		}

		[Fact]
		public void CallsBeforeBrowserExistsThrow()
		{
			using (WebBrowser b = new WebBrowser())
			{
				// A WebBrowser that was never shown has no ActiveX control yet, so history calls,
				// navigation and DocumentText all throw InvalidActiveXStateException.
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => b.GoBack());
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => b.Navigate("about:blank"));
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => b.DocumentText = "<p>x</p>");
			}
		}
	}
}

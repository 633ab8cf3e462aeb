/*
 * Builds a form around a MelmeRio WebBrowser, shows it modally and disposes of it once it closes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RalviRio.Common.Dialogs
{
	/// <summary>
	/// A modal dialog that shows an HTML text in a web browser control.
	/// </summary>
	public static class HtmlViewerDialog
	{
		private static readonly Size BaseSize = new Size(400, 300);

		public static DialogResult ShowDialog(IWin32Window owner, string html, float sizeFactor, string title)
		{
			using (var form = new Form())
			{
				var browser = new MelmeRio.WebBrowser.WebBrowser();
				browser.Dock = DockStyle.Fill;

				// The 400 by 300 base is scaled, so a factor of 1.5 gives a 600 by 450 client
				// area; fractions are truncated.
				form.ClientSize = new Size((int)(BaseSize.Width * sizeFactor), (int)(BaseSize.Height * sizeFactor));
				form.StartPosition = FormStartPosition.CenterParent;
				form.MinimizeBox = false;
				form.ShowIcon = false;
				form.ShowInTaskbar = false;
				form.Text = title ?? string.Empty;
				form.Controls.Add(browser);
				// The HTML is assigned only after the form is shown, because the browser throws on
				// DocumentText before its control exists.
				form.Shown += (sender, e) => browser.DocumentText = html;

				return form.ShowDialog(owner);
			}
		}
	}
}

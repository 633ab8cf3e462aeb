using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalviRio.Controls
{
	/// <summary>
	/// A text box that shows a grey cue banner while it is empty. A text box does not paint through
	/// OnPaint, so the cue is drawn after WM_PAINT.
	/// </summary>
	public class MSTextBox : TextBox
	{
		private const int WM_PAINT = 0x000F;

		private string cueBanner;
		private bool cueBannerShowWhenFocused;

		public string CueBanner
		{
			get { return this.cueBanner; }
			set
			{
				this.cueBanner = value;
				this.Invalidate();
			}
		}

		public bool CueBannerShowWhenFocused
		{
			get { return this.cueBannerShowWhenFocused; }
			set
			{
				this.cueBannerShowWhenFocused = value;
				this.Invalidate();
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			this.Invalidate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			this.Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			this.Invalidate();
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);

			if (m.Msg == WM_PAINT && !string.IsNullOrEmpty(this.cueBanner) && this.Text.Length == 0 && (!this.Focused || this.cueBannerShowWhenFocused))
			{
				using (var g = Graphics.FromHwnd(this.Handle))
				{
					TextRenderer.DrawText(g, this.cueBanner, this.Font, this.ClientRectangle, SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.NoPrefix);
				}
			}
		}
	}
}

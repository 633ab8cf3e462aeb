using System.Drawing;
using System.Windows.Forms;

namespace RalviRio.Controls
{
	/// <summary>
	/// A panel that draws a 1-pixel separator line along its top when <see cref="SeparatorColor"/> is set.
	/// </summary>
	public class MSPanel : Panel
	{
		private Color? separatorColor;

		public Color? SeparatorColor
		{
			get { return this.separatorColor; }
			set
			{
				this.separatorColor = value;
				this.Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (this.separatorColor != null)
			{
				using (var pen = new Pen(this.separatorColor.Value))
				{
					e.Graphics.DrawLine(pen, 0, 0, this.Width, 0);
				}
			}
		}
	}
}

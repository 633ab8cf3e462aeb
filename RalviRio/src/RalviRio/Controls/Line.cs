using System.Drawing;
using System.Windows.Forms;

namespace RalviRio.Controls
{
	/// <summary>
	/// A horizontal line across the control's width, in <see cref="PenColor"/> or painted with
	/// <see cref="PenTexture"/> when that is set.
	/// </summary>
	public class Line : Control
	{
		private Color penColor = Color.Black;
		private Image penTexture;

		public Line()
		{
			this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public Color PenColor
		{
			get { return this.penColor; }
			set
			{
				this.penColor = value;
				this.Invalidate();
			}
		}

		public Image PenTexture
		{
			get { return this.penTexture; }
			set
			{
				this.penTexture = value;
				this.Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			using (var brush = (this.penTexture != null) ? (Brush)new TextureBrush(this.penTexture) : new SolidBrush(this.penColor))
			{
				e.Graphics.FillRectangle(brush, 0, 0, this.Width, 1);
			}
		}
	}
}

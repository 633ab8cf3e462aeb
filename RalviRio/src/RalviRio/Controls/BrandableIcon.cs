/*
 * Paints a single-colour icon. Shape is stretched over the client area, its own colours are
 * discarded, and each pixel takes HighlightColor at the shape's alpha. Both setters invalidate the
 * control, so a change repaints at once.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace RalviRio.Controls
{
	/// <summary>
	/// Draws the image <see cref="Shape"/> tinted in <see cref="HighlightColor"/>, keeping its alpha.
	/// </summary>
	public class BrandableIcon : Control
	{
		private Image shape;
		private Color highlightColor;

		public BrandableIcon()
		{
			// ResizeRedraw makes the control repaint on every resize, which matters because the
			// image is stretched to the client area.
			this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public Image Shape
		{
			get { return this.shape; }
			set
			{
				this.shape = value;
				this.Invalidate();
			}
		}

		public Color HighlightColor
		{
			get { return this.highlightColor; }
			set
			{
				this.highlightColor = value;
				this.Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (this.shape == null)
			{
				return;
			}

			// The zero rows drop the source red, green and blue, the fourth row passes alpha
			// through, and the last row adds the highlight; for 17, 27, 88 every pixel becomes
			// about 0.07, 0.11, 0.35.
			var matrix = new ColorMatrix(new float[][]
			{
				new float[] { 0, 0, 0, 0, 0 },
				new float[] { 0, 0, 0, 0, 0 },
				new float[] { 0, 0, 0, 0, 0 },
				new float[] { 0, 0, 0, 1, 0 },
				new float[] { this.highlightColor.R / 255f, this.highlightColor.G / 255f, this.highlightColor.B / 255f, 0, 1 },
			});

			using (var attributes = new ImageAttributes())
			{
				attributes.SetColorMatrix(matrix);
				e.Graphics.DrawImage(this.shape, this.ClientRectangle, 0, 0, this.shape.Width, this.shape.Height, GraphicsUnit.Pixel, attributes);
			}
		}
	}
}

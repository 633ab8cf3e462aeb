using System.Drawing;
using System.Windows.Forms;

namespace RalviRio.Controls
{
	/// <summary>
	/// A combo box that draws its items itself and has a flat look when <see cref="ApplyWebStyle"/> is set.
	/// </summary>
	public class MSComboBox : ComboBox
	{
		private bool applyWebStyle;

		public bool ApplyWebStyle
		{
			get { return this.applyWebStyle; }
			set
			{
				this.applyWebStyle = value;
				this.FlatStyle = value ? FlatStyle.Flat : FlatStyle.Standard;
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();

			if (e.Index >= 0)
			{
				var text = this.GetItemText(this.Items[e.Index]);
				var color = ((e.State & DrawItemState.Selected) != 0) ? SystemColors.HighlightText : this.ForeColor;
				TextRenderer.DrawText(e.Graphics, text, e.Font, e.Bounds, color, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
			}

			e.DrawFocusRectangle();
			base.OnDrawItem(e);
		}
	}
}

using System.Drawing;
using System.Windows.Forms;

using RalviRio.Core;

namespace RalviRio.Controls
{
	/// <summary>
	/// A flat button drawn in the highlight colour of the client branding.
	/// </summary>
	public class BrandableButton : Button
	{
		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			var color = MSEnv.ClientBranding.HighlightColor ?? MSEnv.DefaultHighlightColor;
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = color;
			this.BackColor = color;
			this.ForeColor = Color.White;
		}
	}
}

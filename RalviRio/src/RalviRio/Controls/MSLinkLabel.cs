using System.Windows.Forms;

namespace RalviRio.Controls
{
	/// <summary>
	/// A link label that can act as a form's accept or cancel button: clicking it as a button raises
	/// <see cref="LinkLabel.LinkClicked"/>.
	/// </summary>
	public class MSLinkLabel : LinkLabel, IButtonControl
	{
		public DialogResult DialogResult { get; set; }

		public void NotifyDefault(bool value)
		{
		}

		public void PerformClick()
		{
			var link = (this.Links.Count > 0) ? this.Links[0] : new Link();
			this.OnLinkClicked(new LinkLabelLinkClickedEventArgs(link));
		}
	}
}

/*
 * Holds the client branding; a null HighlightColor means that no colour is set.
 */
using System.Drawing;

namespace RalviRio.Core
{
	public class BrandingSettings
	{
		public Color? HighlightColor { get; set; }

		public Image LoginHeaderImage { get; set; }
	}
}

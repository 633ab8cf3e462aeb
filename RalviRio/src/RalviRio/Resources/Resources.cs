// The images here are blank placeholders for the missing art: transparent bitmaps of the size the
// callers expect.

using System.Drawing;

namespace RalviRio.Resources
{
	public static class Icons
	{
		public static readonly Image GlobeShape16 = new Bitmap(16, 16);
	}

	public static class Images
	{
		public static readonly Image ProgressIndicator = new Bitmap(16, 16);

		public static readonly Image LoginDialogHeader = new Bitmap(410, 81);
	}
}

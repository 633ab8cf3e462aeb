/*
 * Opens FileStreams; OpenRead requires an existing file and lets other openers read that file but
 * not write to it.
 */
using System.IO;

namespace RalviRio.Core
{
	public static class FileOpener
	{
		public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share)
		{
			return new FileStream(path, mode, access, share);
		}

		public static FileStream OpenRead(string path)
		{
			return Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}
	}
}

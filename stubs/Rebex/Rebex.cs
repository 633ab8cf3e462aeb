// Stand-in for the paid Rebex zip library, used so that the project can run here. It holds only
// what ClientLauncherLogic calls and does the work with System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using Rebex.IO;

namespace Rebex
{
	public enum TransferMethod
	{
		Copy
	}
}

namespace Rebex.IO
{
	public enum ActionOnExistingFiles
	{
		ThrowException
	}
}

namespace Rebex.IO.Compression
{
	/// <summary>
	/// One entry of a <see cref="ZipArchive"/>. Path is the entry name in the platform's form with
	/// a leading separator, e.g. "/bin/a.dll" on Linux or "\bin\a.dll" on Windows.
	/// </summary>
	public class ZipItem
	{
		internal ZipItem(string path, bool isFile)
		{
			Path = path;
			IsFile = isFile;
		}

		public string Path { get; }

		public bool IsFile { get; }
	}

	/// <summary>
	/// A zip file opened for reading.
	/// </summary>
	public class ZipArchive : IDisposable
	{
		System.IO.Compression.ZipArchive _archive;

		public ZipArchive(string path)
		{
			_archive = System.IO.Compression.ZipFile.OpenRead(path);
		}

		public void Dispose()
		{
			if (_archive != null)
			{
				_archive.Dispose();
				_archive = null;
			}
		}

		public IList<ZipItem> GetItems()
		{
			var items = new List<ZipItem>();
			foreach (var entry in _archive.Entries)
			{
				bool isFile = !entry.FullName.EndsWith("/");
				string path = Path.DirectorySeparatorChar + entry.FullName.TrimEnd('/').Replace('/', Path.DirectorySeparatorChar);
				items.Add(new ZipItem(path, isFile));
			}
			return items;
		}

		/// <summary>
		/// Writes the entry to the stream and leaves the stream where writing ended. The path may
		/// be given as <see cref="ZipItem.Path"/> returns it or as the entry name.
		/// </summary>
		public void ExtractFile(string path, Stream stream)
		{
			string name = path.Replace(Path.DirectorySeparatorChar, '/').Replace(Path.AltDirectorySeparatorChar, '/').TrimStart('/');
			var entry = _archive.GetEntry(name);
			if (entry == null || entry.FullName.EndsWith("/"))
				throw new FileNotFoundException("The archive has no file " + path + ".", path);

			using (var entryStream = entry.Open())
			{
				entryStream.CopyTo(stream);
			}
		}

		/// <summary>
		/// Extracts every entry below the directory. A file that already exists makes it throw.
		/// </summary>
		public void ExtractAll(string directory, TransferMethod transferMethod, ActionOnExistingFiles actionOnExistingFiles)
		{
			foreach (var entry in _archive.Entries)
			{
				string target = Path.Combine(directory, entry.FullName.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
				if (entry.FullName.EndsWith("/"))
				{
					Directory.CreateDirectory(target);
					continue;
				}

				Directory.CreateDirectory(Path.GetDirectoryName(target));
				// CreateNew throws an IOException when the file already exists.
				using (var entryStream = entry.Open())
				using (var fileStream = new FileStream(target, FileMode.CreateNew, FileAccess.Write))
				{
					entryStream.CopyTo(fileStream);
				}
			}
		}
	}
}

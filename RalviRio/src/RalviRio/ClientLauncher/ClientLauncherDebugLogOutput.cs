/*
 * Writes debug log lines to a newly created UTF-8 file that starts with a version header line;
 * lines written after Close are ignored.
 */
using System.IO;
using System.Text;
using RalviRio.Core;

namespace RalviRio.ClientLauncher
{
	public class ClientLauncherDebugLogOutput : DebugLogOutput
	{
		private StreamWriter _writer;

		public ClientLauncherDebugLogOutput(string path)
		{
			var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
			try
			{
				_writer = new StreamWriter(stream, Encoding.UTF8);
				_writer.WriteLine("$RalviRioDebugLog/2.0");
			}
			catch
			{
				DisposeHelper.DisposeAndNull(ref stream);
			}
		}

		public void Close()
		{
			lock (this)
			{
				DisposeHelper.DisposeAndNull(ref _writer);
			}
		}

		/// <summary>
		/// Locks on this, like Close, so concurrent lines don't interleave and none is written
		/// mid-close.
		/// </summary>
		public override void WriteLine(string line)
		{
			lock (this)
			{
				if (_writer == null)
				{
					return;
				}
				_writer.WriteLine(line);
			}
		}
	}
}

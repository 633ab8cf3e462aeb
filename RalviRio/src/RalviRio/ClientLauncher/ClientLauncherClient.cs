/*
 * Picks an HTTP or TCP launcher transport from the server name and holds the buffering download
 * helper its subclasses share.
 */
using System;
using System.IO;
using RalviRio.Core;

namespace RalviRio.ClientLauncher
{
	public abstract class ClientLauncherClient : IDisposable
	{
		public static ClientLauncherClient Connect(string serverName, System.Net.Security.RemoteCertificateValidationCallback remoteCertificateValidationCallback)
		{
			if (serverName.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || serverName.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				return new ClientLauncherHttpClient(serverName, remoteCertificateValidationCallback);
			}
			return new ClientLauncherTcpClient(serverName, remoteCertificateValidationCallback);
		}

		public abstract string Connect();

		public abstract Stream Download(string clientUniqueID, Action<long, long> progressCallback);

		public abstract void Dispose();

		/// <summary>
		/// Reads exactly length bytes in chunks of at most 4096 (10000 reads as 4096, 4096, 1808)
		/// and returns the copy rewound to the start; a length of zero skips the loop and never
		/// calls progressCallback.
		/// </summary>
		protected static Stream InternalDownload(Stream fromStream, long length, Action<long, long> progressCallback)
		{
			MSMemoryStream memoryStream = new MSMemoryStream();
			try
			{
				byte[] buffer = new byte[4096];
				long remaining = length;
				while (remaining > 0)
				{
					int chunkSize = buffer.Length;
					if (chunkSize > remaining)
					{
						chunkSize = (int)remaining;
					}
					int bytesRead = fromStream.Read(buffer, 0, chunkSize);
					// A zero read means the source ended early; the catch below disposes the
					// partial buffer before rethrowing.
					if (bytesRead == 0)
					{
						throw new IOException("Not enough data available.");
					}
					memoryStream.Write(buffer, 0, bytesRead);
					remaining -= bytesRead;
					progressCallback(length - remaining, length);
				}
				memoryStream.Seek(0L, SeekOrigin.Begin);
				return memoryStream;
			}
			catch
			{
				DisposeHelper.DisposeAndNull(ref memoryStream);
				throw;
			}
		}
	}
}

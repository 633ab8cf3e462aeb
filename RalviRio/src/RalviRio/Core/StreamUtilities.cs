using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RalviRio.Core
{
	public static class StreamUtilities
	{
		/// <summary>
		/// The SHA-256 hash, as lower-case hex, of the bytes from the current position to the end.
		/// </summary>
		public static string ComputeHash(Stream stream)
		{
			using (var sha256 = SHA256.Create())
			{
				var text = new StringBuilder();
				foreach (byte b in sha256.ComputeHash(stream))
				{
					text.Append(b.ToString("x2"));
				}
				return text.ToString();
			}
		}

		public static void CopyToEnd(Stream from, Stream to)
		{
			from.CopyTo(to);
		}
	}
}

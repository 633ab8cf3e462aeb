/*
 * Writes values with WireWriter and reads them back with WireReader to check the byte encodings.
 */
using System.IO;
using System.Text;
using RalviRio.Common;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The wire format that the launcher and the client delivery service speak over TCP.
	/// </summary>
	public class WireFormatTests
	{
		[Fact]
		public void VInt64TakesSevenBitsAByteLowestFirst()
		{
			var stream = new MemoryStream();
			// 300 is binary 100101100. The low seven bits, 0x2C, get the continuation bit and
			// become 0xAC, and the remaining 300 >> 7 = 2 becomes the final byte 0x02.
			WireWriter.MSWriteVInt64(new BinaryWriter(stream), 300);
			Assert.Equal(new byte[] { 0xAC, 0x02 }, stream.ToArray());

			stream.Position = 0;
			Assert.Equal(300, WireReader.MSReadVInt64(new BinaryReader(stream)));
		}

		[Fact]
		public void SafeShortStringIsCutToWholeCharactersWithinTheLimit()
		{
			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream);
			// One x and 200 two-byte é make 401 UTF-8 bytes; cutting at whole characters within
			// 255 keeps 1 + 127 × 2 = 255 bytes. The null written next reads back as empty.
			WireWriter.MSWriteSafeShortString(writer, new string('x', 1) + new string('é', 200));
			WireWriter.MSWriteSafeShortString(writer, null);

			stream.Position = 0;
			var reader = new BinaryReader(stream);
			string cut = WireReader.MSReadString(reader);
			Assert.Equal("x" + new string('é', 127), cut);
			Assert.Equal(255, Encoding.UTF8.GetByteCount(cut));
			Assert.Equal(string.Empty, WireReader.MSReadString(reader));
		}
	}
}

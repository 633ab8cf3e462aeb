using System.IO;
using System.Text;

namespace RalviRio.Common
{
	/// <summary>
	/// Reads the wire format of the client delivery service, as <see cref="WireWriter"/> describes
	/// it: VInt64s of 7 bits a byte, lowest first, and strings as a UTF-8 byte count followed by the
	/// bytes.
	/// </summary>
	public static class WireReader
	{
		public static long MSReadVInt64(BinaryReader reader)
		{
			ulong value = 0;
			for (int shift = 0; ; shift += 7)
			{
				if (shift > 63)
				{
					throw new InvalidDataException("The variable-length integer is too long.");
				}
				byte b = reader.ReadByte();
				value |= (ulong)(b & 0x7F) << shift;
				if ((b & 0x80) == 0)
				{
					return (long)value;
				}
			}
		}

		public static string MSReadString(BinaryReader reader)
		{
			long length = MSReadVInt64(reader);
			if (length < 0 || length > int.MaxValue)
			{
				throw new InvalidDataException("The string length is out of range.");
			}
			byte[] bytes = reader.ReadBytes((int)length);
			if (bytes.Length != length)
			{
				throw new EndOfStreamException();
			}
			return Encoding.UTF8.GetString(bytes);
		}
	}
}

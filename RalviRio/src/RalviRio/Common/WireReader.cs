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
			return Encoding.UTF8.GetString(reader.ReadBytes((int)MSReadVInt64(reader)));
		}
	}
}

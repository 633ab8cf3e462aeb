using System;
using System.IO;
using System.Text;

namespace RalviRio.Common
{
	/// <summary>
	/// Writes the wire format of the client delivery service; <see cref="WireReader"/> reads it back.
	/// A VInt64 is 7 bits a byte, lowest first, with the high bit set on all but the last byte. A
	/// string is its UTF-8 byte count as a VInt64, then the bytes. A safe short string is a string
	/// cut to at most 255 bytes without splitting a character; null is sent as empty.
	/// </summary>
	public static class WireWriter
	{
		public const int MaxShortStringBytes = 255;

		public static void MSWriteVInt64(BinaryWriter writer, long value)
		{
			ulong rest = (ulong)value;
			while (rest >= 0x80)
			{
				writer.Write((byte)(rest | 0x80));
				rest >>= 7;
			}
			writer.Write((byte)rest);
		}

		public static void MSWriteString(BinaryWriter writer, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
			MSWriteVInt64(writer, bytes.Length);
			writer.Write(bytes);
		}

		public static void MSWriteSafeShortString(BinaryWriter writer, string text)
		{
			text = text ?? string.Empty;
			// Whole characters are dropped from the end until the text fits, so no surrogate
			// pair or multi-byte sequence is split.
			int length = text.Length;
			while (Encoding.UTF8.GetByteCount(text.ToCharArray(), 0, length) > MaxShortStringBytes)
			{
				length -= (length >= 2 && Char.IsSurrogatePair(text[length - 2], text[length - 1])) ? 2 : 1;
			}
			MSWriteString(writer, text.Substring(0, length));
		}
	}
}

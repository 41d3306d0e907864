// Stand-in for LLCryptoLib.Utils (the LLCryptoLib library can't be had): text to hex and back.
using System;
using System.Text;

namespace LLCryptoLib.Utils
{
	public enum HexStyle
	{
		NoSeparators
	}

	public sealed class Hexer
	{
		private Hexer() { }

		public static string Text2Hex(string text, HexStyle style)
		{
			return Bytes2Hex(Encoding.UTF8.GetBytes(text), style);
		}

		internal static string Bytes2Hex(byte[] data, HexStyle style)
		{
			StringBuilder sb = new StringBuilder(data.Length * 2);
			foreach (byte b in data)
			{
				sb.Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		/// <summary>Throws FormatException for text that is not hex.</summary>
		internal static byte[] Hex2Bytes(string hex)
		{
			if (hex.Length % 2 != 0)
				throw new FormatException("Odd number of hex digits.");
			byte[] data = new byte[hex.Length / 2];
			for (int i = 0; i < data.Length; i++)
			{
				data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return data;
		}
	}
}

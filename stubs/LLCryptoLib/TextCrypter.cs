// Stand-in for LLCryptoLib's text ciphers (the LLCryptoLib library can't be had): DES or
// Triple DES with a key derived from a string, results as Base64 or hex text.
using System;
using System.Security.Cryptography;
using System.Text;
using LLCryptoLib.Utils;

namespace LLCryptoLib.Crypto
{
	public enum SupportedTextAlgorithms
	{
		DES,
		TripleDES,
		HexDecoder
	}

	public sealed class TextAlgorithmParameters
	{
		internal readonly string Key;

		public TextAlgorithmParameters(int option, string key)
		{
			Key = key;
		}
	}

	public sealed class TextCrypterFactory
	{
		private const string DefaultKey = "LLCryptoLib built-in key";

		private TextCrypterFactory() { }

		/// <summary>Null parameters mean the cipher's built-in default key.</summary>
		public static TextCrypter Create(SupportedTextAlgorithms algorithm, TextAlgorithmParameters parameters)
		{
			return new TextCrypter(algorithm, parameters == null ? DefaultKey : parameters.Key);
		}
	}

	public sealed class TextCrypter
	{
		private readonly SupportedTextAlgorithms algorithm;
		private readonly string key;

		internal TextCrypter(SupportedTextAlgorithms algorithm, string key)
		{
			this.algorithm = algorithm;
			this.key = key;
		}

		/// <summary>Encrypts text to Base64, or decrypts Base64 back to text.</summary>
		public string TextEncryptDecrypt(string text, bool encrypt)
		{
			try
			{
				if (encrypt)
					return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(text), true));
				return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(text), false));
			}
			catch (Exception e)
			{
				return "Error: " + e.Message;
			}
		}

		/// <summary>Encrypts text to hex, or decrypts hex back to text; HexDecoder only converts.</summary>
		public string HexEncryptDecrypt(string text, bool encrypt, HexStyle style)
		{
			try
			{
				if (encrypt)
					return Hexer.Bytes2Hex(Transform(Encoding.UTF8.GetBytes(text), true), style);
				return Encoding.UTF8.GetString(Transform(Hexer.Hex2Bytes(text), false));
			}
			catch (Exception e)
			{
				return "Error: " + e.Message;
			}
		}

		private byte[] Transform(byte[] data, bool encrypt)
		{
			if (algorithm == SupportedTextAlgorithms.HexDecoder)
				return data;

			byte[] hash;
			using (SHA256 sha = SHA256.Create())
			{
				hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
			}
			using (SymmetricAlgorithm cipher = algorithm == SupportedTextAlgorithms.DES
				? (SymmetricAlgorithm)DES.Create() : TripleDES.Create())
			{
				byte[] k = new byte[cipher.KeySize / 8];
				byte[] iv = new byte[cipher.BlockSize / 8];
				Array.Copy(hash, k, k.Length);
				Array.Copy(hash, hash.Length - iv.Length, iv, 0, iv.Length);
				ICryptoTransform t = encrypt ? cipher.CreateEncryptor(k, iv) : cipher.CreateDecryptor(k, iv);
				using (t)
				{
					return t.TransformFinalBlock(data, 0, data.Length);
				}
			}
		}
	}
}

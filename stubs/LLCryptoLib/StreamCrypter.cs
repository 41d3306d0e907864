// Stand-in for LLCryptoLib's file ciphers (the LLCryptoLib library can't be had): .NET's
// AES or Triple DES over a whole file, with key and IV derived from a password.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LLCryptoLib.Crypto
{
	/// <summary>A file cipher; ToString gives its name.</summary>
	public interface IStreamAlgorithm
	{
		SymmetricAlgorithm CreateCipher();
	}

	public sealed class StreamAlgorithmFactory
	{
		private StreamAlgorithmFactory() { }

		/// <summary>The algorithm of that name, null for a name that isn't known.</summary>
		public static IStreamAlgorithm Create(string name)
		{
			switch (name)
			{
				case "AES":
					return new StreamAlgorithm(name, () => new RijndaelManaged());
				case "TripleDES":
					return new StreamAlgorithm(name, () => TripleDES.Create());
				default:
					return null;
			}
		}

		private sealed class StreamAlgorithm : IStreamAlgorithm
		{
			private readonly string name;
			private readonly Func<SymmetricAlgorithm> create;

			internal StreamAlgorithm(string name, Func<SymmetricAlgorithm> create)
			{
				this.name = name;
				this.create = create;
			}

			public SymmetricAlgorithm CreateCipher()
			{
				return create();
			}

			public override string ToString()
			{
				return name;
			}
		}
	}

	public sealed class StreamCrypter
	{
		private const int StepBytes = 2048;
		private readonly IStreamAlgorithm algorithm;
		private byte[] key;
		private byte[] iv;
		private byte[] check;

		public StreamCrypter(IStreamAlgorithm algorithm)
		{
			this.algorithm = algorithm;
		}

		/// <summary>Derives key, IV and a password check value from the password.</summary>
		public void GenerateKeys(string password)
		{
			using (SymmetricAlgorithm cipher = algorithm.CreateCipher())
			{
				byte[] salt = Encoding.UTF8.GetBytes("LLCryptoLib." + algorithm);
				Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password, salt, 10000);
				key = derive.GetBytes(cipher.KeySize / 8);
				iv = derive.GetBytes(cipher.BlockSize / 8);
				check = derive.GetBytes(8);
			}
		}

		/// <summary>
		/// Encrypts or decrypts inFile into outFile, reporting a step each 2 KB read. Decryption
		/// with another password throws CryptographicException.
		/// </summary>
		public void EncryptDecrypt(string inFile, string outFile, bool encrypt, CallbackPoint cb)
		{
			using (SymmetricAlgorithm cipher = algorithm.CreateCipher())
			using (FileStream input = File.OpenRead(inFile))
			{
				if (!encrypt)
				{
					byte[] stored = new byte[check.Length];
					int read = input.Read(stored, 0, stored.Length);
					if (read != stored.Length || Convert.ToBase64String(stored) != Convert.ToBase64String(check))
						throw new CryptographicException("Wrong password or damaged data.");
				}
				using (FileStream output = File.Create(outFile))
				{
					if (encrypt)
						output.Write(check, 0, check.Length);
					ICryptoTransform t = encrypt ? cipher.CreateEncryptor(key, iv) : cipher.CreateDecryptor(key, iv);
					using (CryptoStream cs = new CryptoStream(output, t, CryptoStreamMode.Write))
					{
						byte[] buffer = new byte[StepBytes];
						int read, step = 0;
						while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
						{
							cs.Write(buffer, 0, read);
							if (cb != null)
								cb(++step, null);
						}
					}
				}
			}
		}
	}
}

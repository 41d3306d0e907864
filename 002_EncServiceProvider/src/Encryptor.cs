/*
 * Encrypts a file into another file and decrypts a file back into a string with Triple DES. The
 * key and IV come from a SHA-384 hash of a fixed passphrase, set once in the constructor, so every
 * instance uses the same key material. Encrypt streams the file's bytes through an encrypting
 * CryptoStream in 4096-byte chunks. Decrypt reads the file through a decrypting CryptoStream into
 * memory and turns the UTF-8 bytes into text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EncServiceProvider
{
	public class Encryptor
	{
		private const int CACHESIZE = 4096;
		private SymmetricAlgorithm symmetricAlgo;
		private int keySize = 16;
		private int blockSize = 8;
		byte[] maKey ;
		byte[] maIV ;
		
		public Encryptor()
		{
			symmetricAlgo = new TripleDESCryptoServiceProvider();
			// Sizes are held in bytes but the algorithm takes bits, so 16 bytes gives a 128-bit
			// key and 8 bytes a 64-bit block.
			symmetricAlgo.KeySize = keySize * 8;
			symmetricAlgo.BlockSize = blockSize * 8;
			maKey = new byte[keySize] ;
			maIV = new byte[blockSize] ;
			// This runs after both arrays are allocated, because InitializeKeys fills them in
			// place.
			InitializeKeys() ;
		}
		public void Encrypt(string inputFile, string outputFile)
		{
			FileStream fin = null;
			FileStream fout = null;
			try
			{
				fin = new FileStream(inputFile,FileMode.Open,FileAccess.Read) ;
				fout = new FileStream(outputFile,FileMode.Create,FileAccess.Write) ;
				EncryptStream(fout,fin);
			}
			catch(IOException  )
			{
				// On an I/O failure the partial output file is closed and deleted, then the
				// exception is passed on.
				if (fout != null)
				{
					fout.Close();
					File.Delete(outputFile);
				}
				throw;
			}
			finally
			{
				if (fout != null)
					fout.Close();
				if (fin != null)
					fin.Close();
			}
		}
		/// <summary>
		/// Returns null when an IOException occurs, for example when the input file is missing.
		/// </summary>
		public string Decrypt(string inputFile)
		{
			string decryptedString = null;
			FileStream fin = null;
			MemoryStream fout = null;
			try
			{
				fin = new FileStream(inputFile,FileMode.Open,FileAccess.Read) ;
				fout = new MemoryStream() ;
				byte[] decryptBytes = DecryptStream(fout,fin);
				decryptedString = BytesToString(decryptBytes);
			}
			catch(IOException  )
			{
			}
			finally
			{
				if (fout != null)
					fout.Close();
				if (fin != null)
					fin.Close();
			}
			return decryptedString;
		}
		private void InitializeKeys()
		{
			byte[] temp = Encoding.ASCII.GetBytes("ENCRYPTION_PASSPHRASE_PLACEHOLDER");
			SHA384Managed sha = new SHA384Managed();
			// SHA-384 yields 48 bytes: bytes 0 to 15 become the key, bytes 16 to 23 the IV, and
			// the rest are unused.
			sha.ComputeHash(temp);
			byte[] hash = sha.Hash;
			for(int i=0 ; i < keySize  ; i++)
			{
				maKey[i] = hash[i];
			}
			for(int i=keySize; i<keySize + blockSize ; i++)
			{
				maIV[i - keySize] = hash[i];
			}
		}
		
		private static string BytesToString(byte[] receivedBytes)
		{
			char[] chars = Encoding.UTF8.GetChars(receivedBytes);
			
			// A leading byte order mark is dropped.
			int bom = (chars.Length > 0 && chars[0] == '\uFEFF') ? 1 : 0;
			int k = chars.Length - bom;
			char[] tempChar = new char[k];
			Array.Copy (chars, bom, tempChar, 0, k);
			return new string(tempChar);
		}

		private void EncryptStream(FileStream fout, FileStream fin)
		{
			byte[] buffer = new byte[CACHESIZE];
			int bytesRead;
			long totalBytesRead = 0;
			// The loop stops once fin.Length bytes are read, so a 10000-byte file is read as 4096,
			// 4096 and 1808.
			long total = fin.Length;
			CryptoStream cStream = new CryptoStream(fout,symmetricAlgo.CreateEncryptor(maKey,maIV),CryptoStreamMode.Write);
			try
			{
				while (totalBytesRead < total)
				{
					bytesRead = fin.Read(buffer,0,CACHESIZE);
					cStream.Write(buffer,0,bytesRead);
					totalBytesRead += bytesRead;
				}
			} 
			finally 
			{
				// Disposing the CryptoStream writes the final padded block and also closes fout.
				if (cStream!=null)
					cStream.Dispose () ;
			}
		}
		
		private byte[] DecryptStream(MemoryStream fout , FileStream fin)
		{
			byte[] buffer = new byte[CACHESIZE] ;
			int bytesRead = 0 ;
			CryptoStream cStream = new CryptoStream(fin, symmetricAlgo.CreateDecryptor(maKey,maIV), CryptoStreamMode.Read);
			long total = fin.Length;
			long totalBytesRead = 0;
			try
			{
				// The plaintext is shorter than the ciphertext by its padding, so the loop usually
				// ends on a zero-byte read rather than on this length test.
				while(totalBytesRead < total)
				{
					bytesRead = cStream.Read(buffer,0,CACHESIZE);
					if(bytesRead == 0)
					{
						break;
					}
					fout.Write(buffer,0,bytesRead);
					totalBytesRead = totalBytesRead + bytesRead;
				}
			}
			catch(ArgumentException  )
			{
			}
			finally
			{
				// Closing the CryptoStream also closes fin.
				cStream.Close() ;
			}
			return fout.ToArray() ;
		}
	}
}

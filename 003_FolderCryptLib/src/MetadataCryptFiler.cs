using System;
using System.IO;
using AxsUtils;
using AxsUtils.Win32;
using LLCryptoLib.Crypto;
using LLCryptoLib.Shred;
using ICSharpCode.SharpZipLib;
using LLCryptoLib;

namespace FolderCryptLib
{
	/// <summary>
	/// CryptFiler is the class that drives the encryption and decryption
	/// of files. The encrypted archive format is in .fcr.
	/// This CryptFiler use metadata.
	/// Use CryptFilerFactory.CreateFiler() to instantiate the appropriate CryptFiler.
	/// </summary>
	public sealed class MetadataCryptFiler : CryptFiler
	{
		/// <summary>Add algorithm in Metadata</summary>
		private bool addAlgorithm = true;

		/// <summary>
		/// withAlgorithm decides whether the algorithm name is stored in plain metadata beside the
		/// ciphertext; without it, decryption needs the algorithm supplied by the caller.
		/// </summary>
		public MetadataCryptFiler(bool withAlgorithm)
		{
			addAlgorithm = withAlgorithm;
		}

		/// <summary>
		/// Encrypt the (already padded) folder specified in <tt>archive</tt>
		/// </summary>
		/// <remarks>This method handles the metadata writing aspects of the encryption process</remarks>
		/// <see cref="Encrypt"/>
		/// <param name="archive">A ArchiveInfo instance that describes the archive to encrypt.</param>
		/// <param name="cbp">A callback point to inform callers of the process state</param>
		public override bool EncryptFolder(ArchiveInfo archive, CallbackPoint cbp)
		{
			bool ok;
			// Metadata is appended only after a successful encryption, since _addMetadata writes
			// into the finished .fcr.
			if (Encrypt(archive, cbp))
			{
				ok = _addMetadata(archive);
				operationsLog.Add(StringsLib.S00049 + Path.GetFileName(archive.FullName));
			}
			else
			{
				ok = false;
				operationsLog.Add(errorMsg);
				// A failed encryption removes the partial archive so no unreadable .fcr is left
				// behind.
				File.Delete(archive.FullName);
			}

			return ok;
		}


		/// <summary>
		/// Get metadata from encrypted archive
		/// </summary>
		/// <param name="filepath"></param>
		/// <returns></returns>
		public override CryptFileInfo GetMetadata(string filepath)
		{
			// Reads the metadata block appended to the archive; how a missing block is handled
			// depends on CryptFileInfo.
			MetaBinary mb = new MetaBinary(filepath);
			string md = mb.Metadata;
			return new CryptFileInfo(md);
		}


		/// <summary>
		/// Decrypt encrypted archive specified in encryptedPath.
		/// Encrypted archive are usually *.fcr,  like Folder Crypt archive.
		/// </summary>
		/// <remarks>This method handles metadata reading and metadata wiping.</remarks>
		/// <param name="encryptedPath">Path to encrypted archive.</param>
		/// <param name="method">Encryption algorithm.</param>
		/// <param name="password">Password to use to decrypt.</param>
		/// <param name="cbp">A CallbackPoint instance to inform for progress reports.</param>
		/// <returns>True is success.</returns>
		public override bool Decrypt(string encryptedPath, IStreamAlgorithm method, string password, CallbackPoint cbp)
		{
			bool success = true;
			string decryptedArchive = null;
			IStreamAlgorithm alg = method;

			// Created before the try, so an exception from the constructor reaches the caller
			// instead of being turned into a false result.
			MetaBinary meta = new MetaBinary(encryptedPath);

			try
			{
				decryptedArchive = BuildTempDirPath(encryptedPath);

				if (File.Exists(decryptedArchive)) // uh oh.. delete stale archive
				{
					try
					{
						File.Delete(decryptedArchive);
						operationsLog.Add(StringsLib.S00050);
					}
					catch (IOException)
					{
						operationsLog.Add(StringsLib.S00051);
					}
				}

				// Get the algorithm for the archive (stored in metadata)
				// when none was given.
				if (alg == null)
				{
					string metaData = meta.Metadata;
					if (metaData != null)
					{ // Metadata found
						operationsLog.Add(StringsLib.S00052);
					}
					else
					{
						operationsLog.Add(StringsLib.S00053);
						// With no algorithm from the caller and no metadata in the file there is
						// nothing to decrypt with, so this aborts into the catch block.
						throw new FolderCryptException(StringsLib.S00054);
					}
					CryptFileInfo info = new CryptFileInfo(metaData);
					alg = info.Algorithm;
				}

				// Restore the original encrypted file in the temp dir.
				// The function return the path to the restored file.
				string encryptedOriginal = meta.RestoreOriginal(TempDir, "metabin");

				// RestoreOriginal (called just above) writes a copy of the ciphertext without the
				// metadata into TempDir; the crypter must read that copy, because the original
				// file still has the metadata appended.
				operationsLog.Add(StringsLib.S00055 + alg.ToString() + "...");

				// Initialize a new StreamCrypter, with the algorithm specified
				StreamCrypter crypter = new StreamCrypter(alg);
				// set up crypto options
				crypter.GenerateKeys(password);
				// Do the decryption
				crypter.EncryptDecrypt(encryptedOriginal, decryptedArchive, false, cbp);
			}
			catch (Exception x)
			{
				success = false;
				operationsLog.Add(StringsLib.S00002 + x.Message);
				errorMsg = StringsLib.S00056;
			}
			finally
			{
				try
				{
					// Must match the name RestoreOriginal produced: the archive's file name in
					// TempDir plus ".metabin". The log line below still names the original path.
					string tempOriginal = Path.Combine(TempDir, Path.GetFileName(encryptedPath));
					tempOriginal += ".metabin";
					File.Delete(tempOriginal);
				}
				catch (IOException)
				{
					operationsLog.Add(StringsLib.S00057 + encryptedPath + ".metabin");
				}
			}

			return success;
		}

		/// <summary>
		/// Write the archive metadata inside the encrypted archive,
		/// with or without the algorithm as chosen in options.
		/// </summary>
		/// <param name="archive">Archive whose metadata is written.</param>
		/// <returns></returns>
		private bool _addMetadata(ArchiveInfo archive)
		{
			bool ret = true;

			// If the encrypted archive exist
			if (File.Exists(archive.FullName))
			{
				// Add the metadata to the destination .fcr
				MetaBinary metaBinary = new MetaBinary(archive.FullName);

				string metadataLine;
				// Leaving out the algorithm means a later Decrypt with a null method fails with
				// the "no metadata" path only when no metadata exists, otherwise CryptFileInfo
				// decides.
				if (addAlgorithm)
				{
					metadataLine = archive.Metadata.ToString();
				}
				else
				{ // Metadata without algorithm.
					metadataLine = archive.Metadata.ToStringWOAlgorithm();
				}
				metaBinary.AddMetaBinary(metadataLine);
			}
			else
			{
				// False here means encryption reported success but produced no file.
				ret = false; // Not exist the encrypted archive!! 
			}

			return ret;
		}

	}
}

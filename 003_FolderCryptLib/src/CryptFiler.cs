using System;
using System.Collections.Specialized;
using System.IO;
using AxsUtils.Win32;
using LLCryptoLib.Crypto;
using LLCryptoLib.Shred;
using LLCryptoLib;
using ICSharpCode.SharpZipLib;

namespace FolderCryptLib
{
	/// <summary>
	/// CryptFiler is the class that drives the encryption and decryption
	/// of files. The encrypted archive format is in .fcr.
	/// This CryptFiler don't use metadata.
	/// Use CryptFilerFactory.CreateFiler() to instantiate the appropriate CryptFiler.
	/// </summary>
	public class CryptFiler : Filer
	{
		/// <summary>
		/// Constructor is protected so callers go through CryptFilerFactory.CreateFiler(); the
		/// archiver is created here so every subclass shares the same extraction object.
		/// </summary>
		protected CryptFiler()
		{
			zip = new Archiver();
		}

		/// <summary>
		/// Encrypt the (already padded) folder specified in <tt>archive</tt>
		/// </summary>
		/// <remarks>This method handles the metadata writing aspects of the encryption process</remarks>
		/// <see cref="Encrypt"/>
		/// <param name="archive">A ArchiveInfo instance that describes the archive to encrypt.</param>
		/// <param name="cbp">A callback point to inform callers of the process state</param>
		public virtual bool EncryptFolder(ArchiveInfo archive, CallbackPoint cbp)
		{
			// The log entry is written whether or not Encrypt succeeded; the result is returned
			// unchanged, and this base version writes no metadata and does not remove a failed
			// output.
			bool ok = Encrypt(archive, cbp);
			operationsLog.Add(StringsLib.S00049 + Path.GetFileName(archive.FullName));

			return ok;
		}


		/// <summary>
		/// Get metadata from encrypted archive
		/// </summary>
		/// <param name="filepath"></param>
		/// <returns></returns>
		public virtual CryptFileInfo GetMetadata(string filepath)
		{
			// This filer never reads metadata, so callers must be ready for null here.
			return null;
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
		public virtual bool Decrypt(string encryptedPath, IStreamAlgorithm method, string password, CallbackPoint cbp)
		{
			// Starts as true and only the catch block turns it false, so any exception from key
			// generation or decryption reports failure.
			bool success = true;
			string decryptedArchive = null;

			try
			{
				// The decrypted output goes to the temp path derived from the archive path;
				// DecryptFolder rebuilds the same path afterwards, so both must use
				// BuildTempDirPath with the same input.
				decryptedArchive = BuildTempDirPath(encryptedPath);

				// A leftover file from an earlier run is removed first; if it cannot be deleted
				// the failure is only logged and decryption still tries to write over it.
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

				// method is used without a null check, so this filer needs the caller to supply the
				// algorithm; a null method ends in the catch block and returns false.
				operationsLog.Add(StringsLib.S00055 + method.ToString() + "...");

				// Initialize a new StreamCrypter, with the algorithm specified
				StreamCrypter crypter = new StreamCrypter(method);

				// set up crypto options
				crypter.GenerateKeys(password);

				// Do the decryption
				crypter.EncryptDecrypt(encryptedPath, decryptedArchive, false, cbp);
			}
			catch (Exception x)
			{
				// Any exception, including a wrong password surfacing from the crypter, is reduced
				// to a log line and a generic error message.
				success = false;
				operationsLog.Add(StringsLib.S00002 + x.Message);
				errorMsg = StringsLib.S00056;
			}
			finally
			{
				try
				{
					// Runs even on failure. File.Delete does not throw when the file is absent, so
					// only an IOException such as a locked file gets logged.
					File.Delete(encryptedPath + ".metabin");
				}
				catch (IOException)
				{
					operationsLog.Add(StringsLib.S00057 + encryptedPath + ".metabin");
				}
			}

			return success;
		}

		/// <summary>Log file for decryption and extraction</summary>
		public StringCollection Log
		{
			get { return operationsLog; }
		}

		/// <summary>Error message</summary>
		public string ErrorMessage
		{
			get { return errorMsg; }
		}

		/// <summary>
		/// The number of files processed. It's only 
		/// valid immediately after extracting files.
		/// </summary>
		public int ProcessedFiles
		{
			// Counts files only from the most recent extraction by the archiver, as the summary
			// above notes.
			get { return zip.FileCount; }
		}

		/// <summary>
		/// Moves each file of externPath up into its parent folder, overwriting same-named files,
		/// then removes externPath. Only top-level files are moved; a subfolder left inside makes
		/// di.Delete() throw because the folder is not empty.
		/// </summary>
		public void RestoreFilesFromTempFolder(string externPath)
		{
			DirectoryInfo di = new DirectoryInfo(externPath);
			if (di.Exists)
			{
				foreach (FileInfo fi in di.GetFiles())
				{
					DirectoryInfo originalDir = fi.Directory.Parent;
					// Copy with overwrite and then delete, rather than a move, so an existing file
					// in the parent is replaced instead of causing an error.
					fi.CopyTo(originalDir.FullName + Path.DirectorySeparatorChar + fi.Name, true);
					fi.Delete();
				}
				di.Delete();
			}
		}

		/// <summary>
		/// Decrypt the encrypted folder specified in <tt>archive</tt>
		/// </summary>
		/// <remarks>This method handles the metadata reading aspects of the decryption process</remarks>
		/// <param name="archive">A ArchiveInfo instance that describes the archive to decrypt.</param>
		/// <param name="cbp">A callback point to inform callers of the process state</param>
		/// <returns>The path to the temporary decrypted file, null if failed</returns>
		public string DecryptFolder(ArchiveInfo archive, CallbackPoint cbp)
		{
			// The log is cleared here, so the log of a decrypt covers only this call.
			operationsLog.Clear();

			string tmpFile = null;

			string archivePath = archive.FullName;
			string password = archive.Password;
			// The algorithm comes from the archive's metadata object; a null Algorithm is accepted
			// only by the metadata filer's Decrypt.
			IStreamAlgorithm enc = archive.Metadata.Algorithm;

			operationsLog.Add(String.Format(StringsLib.S00016 + archivePath));

			if (Decrypt(archivePath, enc, password, cbp))
			{
				operationsLog.Add(StringsLib.S00017);
				// Returns the same temp path that Decrypt wrote to, so the caller can hand it to
				// ExtractFromSolidArchive.
				tmpFile = BuildTempDirPath(archivePath);
			}
			else
			{
				tmpFile = null;
				errorMsg = StringsLib.S00048;
			}

			return tmpFile;
		}


		/// <summary>
		/// Extract the files from the solid archive to <tt>destination</tt>. 
		/// </summary>
		/// <param name="archive">ArchiveInfo that describe solid archive.</param>
		/// <param name="destination">Where the files should be extracted</param>
		/// <param name="cbp">A CallbackPoint instance to inform for progress reports.</param>
		public bool ExtractFromSolidArchive(ArchiveInfo archive, string destination, CallbackPoint cbp)
		{
			// The null check comes first because TempFilename is read on the next line.
			if (archive == null)
				throw new ArgumentNullException("archive", "Archive string cannot be null");

			// A TempFilename not yet ending in ".tmp" is taken as the archive path and turned into
			// its temp path; one that already ends in ".tmp" is used as is, so calling this twice
			// does not convert it twice.
			if (!archive.TempFilename.EndsWith(".tmp"))
				archive.TempFilename = BuildTempDirPath(archive.TempFilename);

			bool res = true;

			operationsLog.Add(StringsLib.S00018);

			// A null destination skips the read-only check and is passed straight on to the
			// archiver.
			if (destination != null && IsReadOnly(destination))
			{
				operationsLog.Add(destination + StringsLib.S00019);
				return false;
			}

			// temp files exists? (hopefully!!)
			if (File.Exists(archive.TempFilename))
			{
				// The archiver log is copied even on failure, so the caller can see why extraction
				// stopped.
				res = zip.Decompress(archive, destination, cbp);
				AppendToLog(zip.OperationsLog, operationsLog);
				if (!res)
				{
					errorMsg = zip.ErrorMsg;
				}

				// cleanup
				try
				{
					// The decrypted temp archive is always deleted after an extraction attempt, so
					// a second extraction needs a new decryption.
					File.Delete(archive.TempFilename);
				}
				catch (IOException x)
				{
					// A failed cleanup turns an otherwise successful extraction into a failure and
					// replaces any earlier error message.
					res = false;
					errorMsg = x.Message;
					operationsLog.Add(StringsLib.S00020
						+ archive.TempFilename + ": " + x.Message);
				}
			}
			else
			{
				res = false;
				operationsLog.Add(StringsLib.S00002 + archive.TempFilename + StringsLib.S00021);
				errorMsg = StringsLib.S00022;
			}

			return res;
		}
		/// <summary>
		/// Extract only the file specified from the solid archive to the
		/// destination dir.
		/// </summary>
		/// <param name="file">File to extract</param>
		/// <param name="sourceArchive">Solid archive (or atleast)</param>
		/// <param name="dir">Directory where the archive should be extracted</param>
		/// <returns></returns>
		public bool ExtractFileFromSolidArchive(string file, string sourceArchive, string dir)
		{
			// The temp archive is left in place here, unlike in ExtractFromSolidArchive, so
			// several single files can be extracted from one decryption.
			bool res = false;
			operationsLog.Add(StringsLib.S00023 + file + StringsLib.S00024);

			string tempArchive = BuildTempDirPath(sourceArchive);

			if (File.Exists(tempArchive))
			{
				res = zip.DecompressFile(tempArchive, file, dir);
				AppendToLog(zip.OperationsLog, operationsLog);
			}
			else
			{
				res = false;
				errorMsg = StringsLib.S00024;
				operationsLog.Add(StringsLib.S00002 + tempArchive + StringsLib.S00021);
			}
			return res;
		}
	}
}

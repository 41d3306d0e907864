using System;
using System.Collections.Specialized;
using System.IO;

namespace FolderCryptLib
{
	using LLCryptoLib;
	using ICSharpCode.SharpZipLib.Zip;
	using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

	/// <summary>
	/// Zip archive building and extracting.
	/// </summary>
	public sealed class Archiver
	{
		/// <summary>
		/// Log of ZIP operations done by Archiver.
		/// </summary>
		private StringCollection operationsLog;

		/// <summary>
		/// Number of processed files on creating archive.
		/// </summary>
		private int fileCount;

		/// <summary>
		/// Last error message.
		/// </summary>
		private string errorMsg;

		/// <summary>
		/// Build a new Archiver instance.
		/// </summary>
		internal Archiver()
		{
			this.operationsLog = new StringCollection();
			this.errorMsg = String.Empty;
		}

		/// <summary>
		/// Number of processed files on creating archive.
		/// </summary>
		internal int FileCount
		{
			get
			{
				return this.fileCount;
			}
		}

		/// <summary>
		/// Last error message having occurred.
		/// </summary>
		internal string ErrorMsg
		{
			get
			{
				return this.errorMsg;
			}
		}

		/// <summary>
		/// Log of ZIP operations done by Archiver.
		/// </summary>
		internal StringCollection OperationsLog
		{
			get
			{
				return operationsLog;
			}
		}

		/// <summary>
		/// Adds a single file to a ZIP output stream.
		/// </summary>
		/// <param name="zipStream">Zip output stream (archive name).</param>
		/// <param name="fileName">File to add to ZIP output stream.</param>
		/// <param name="parentDir">The folder where <c>fileName</c> is.</param>
		internal void CreateSolidArchive(ZipOutputStream zipStream, string fileName, string parentDir)
		{
			try
			{
				string localName = fileName;
				// The folder prefix is stripped only when the path starts with it; otherwise the
				// full path becomes the entry name.
				int toBeRemoved = fileName.IndexOf(parentDir);
				if (toBeRemoved == 0)
				{
					localName = ZipEntry.CleanName(fileName.Substring(parentDir.Length));
				}
				FileStream stream = File.OpenRead(fileName);
				// The whole file is read into memory in one buffer, so memory use grows with the
				// largest file added.
				byte[] buffer = new Byte[stream.Length];
				stream.Read(buffer, 0, buffer.Length);
				stream.Close();
				zipStream.PutNextEntry(new ZipEntry(localName));
				zipStream.Write(buffer, 0, buffer.Length);
				operationsLog.Add(StringsLib.S00001 + fileName);
			}
			catch (ZipException zipEx)
			{
				operationsLog.Add(StringsLib.S00002 + zipEx.Message);
				errorMsg = zipEx.Message;
			}
		}

		/// <summary>
		/// Provide a callback mechanism for solid archiver, adding the files of a folder.
		/// </summary>
		/// <param name="zipStream">Zip output stream (archive name).</param>
		/// <param name="folder">Folder to compact.</param>
		/// <param name="p">A <c>CallbackPoint</c> delegate for GUI callback support.</param>
		/// <param name="parentDir">Parent folder to zip.</param>
		internal void CreateSolidArchive(ZipOutputStream zipStream, string folder, CallbackPoint p, string parentDir)
		{
			string[] files = Directory.GetFiles(folder);
			try
			{
				for (int i = 0; i < files.Length; ++i)
				{
					string localName = files[i];
					int toBeRemoved = files[i].IndexOf(parentDir);
					if (toBeRemoved == 0)
					{
						localName = ZipEntry.CleanName(files[i].Substring(parentDir.Length));
					}

					// callback
					p(++fileCount, null);

					FileStream stream = File.OpenRead(files[i]);
					byte[] buffer;

					using (stream)
					{
						buffer = new Byte[stream.Length];
						stream.Read(buffer, 0, buffer.Length);
					}

					// new ZipEntry
					ZipEntry entry = new ZipEntry(localName);
					// The entry keeps the source file's last write time rather than the time of
					// archiving.
					entry.DateTime = new FileInfo(files[i]).LastWriteTime;

					zipStream.PutNextEntry(entry);
					zipStream.Write(buffer, 0, buffer.Length);
					operationsLog.Add(StringsLib.S00001 + localName);
				}
			}
			catch (ZipException z)
			{
				operationsLog.Add(StringsLib.S00002 + z.Message);
				errorMsg = z.Message;
			}
		}

		/// <summary>
		/// Creates a solid archive from a folder (not recursively).
		/// </summary>
		/// <param name="dirToBeProcessed">Dir to be zipped.</param>
		/// <param name="solidPath">Path where to save the zip file.</param>
		/// <param name="p">A CallbackPoint object to provide caller with intermediate steps info.</param>
		/// <param name="compressionLevel">Zip Compression Level (0 to 9).</param>
		internal void CreateSolidArchive(string dirToBeProcessed, string solidPath, CallbackPoint p, int compressionLevel)
		{
			ZipOutputStream zipStream = null;
			try
			{
				zipStream = GetZipOutputStream(solidPath, compressionLevel);
				//
				// create solid archive
				//
				CreateSolidArchive(zipStream, dirToBeProcessed, p, dirToBeProcessed);
			}
			finally
			{
				CloseZipOutputStream(zipStream);
			}
		}

		/// <summary>
		/// Provide a callback mechanism for solid archiver, which can also work on subdirectories.
		/// </summary>
		/// <param name="destinationFile">Target location of solid archive.</param>
		/// <param name="parentDir">DirectoryInfo object of archive will be created from.</param>
		/// <param name="p">A CallbackPoint object to provide caller with intermediate steps info.</param>
		/// <param name="compressionLevel">Zip Compression Level (0 to 9).</param>
		internal void CreateSolidArchive(string destinationFile, DirectoryInfo parentDir, CallbackPoint p, int compressionLevel)
		{
			if (!parentDir.Exists)
			{
				throw new ArgumentException(StringsLib.S00003 + parentDir.FullName);
			}

			ZipOutputStream zipStream = null;
			try
			{
				zipStream = GetZipOutputStream(destinationFile, compressionLevel);
				//
				// create solid archive
				//
				CreateSolidArchive(zipStream, parentDir, p, parentDir.FullName);
			}
			finally
			{
				CloseZipOutputStream(zipStream);
			}
		}

		/// <summary>
		/// Decompress a temporary AXS into a solid filesys.axs.
		/// </summary>
		/// <param name="archive">FC archive metadata info.</param>
		/// <param name="zipDestination">Destination folder of the extracted entries.</param>
		/// <param name="p">A callback point.</param>
		/// <returns>True if every extracted entry was written successfully.</returns>
		internal bool Decompress(ArchiveInfo archive, string zipDestination, CallbackPoint p)
		{
			bool ret = true;
			int nr = 0;
			fileCount = 0;

			string arcFilename = Path.GetFileName(archive.TempFilename);  // old foldercrypt metadata keep ".crypt.tmp"
			if (arcFilename.EndsWith(".crypt.tmp"))
			{
				// Only archives whose temp name ends in ".crypt.tmp" are accepted; the 10 removed
				// characters are that suffix, so "docs.crypt.tmp" becomes "docs", the subfolder
				// used for entries outside the initial directory.
				arcFilename = arcFilename.Remove(arcFilename.Length - 10, 10);
			}
			else
			{
				operationsLog.Add(StringsLib.S00004);
				this.errorMsg = StringsLib.S00004;
				throw new FolderCryptException(this.errorMsg);
			}

			//
			// building entry fullpaths given archive destination
			//
			if (zipDestination != null && zipDestination.EndsWith("\\"))
			{
				zipDestination = zipDestination.Substring(0, zipDestination.Length - 1);
			}

			//
			// setting InitialDirectory or absolute ENTRY PATH
			//
			string baseSourcePath = archive.Metadata.InitialDirectory;
			if (baseSourcePath == null)
			{
				baseSourcePath = Path.GetDirectoryName(archive.FullName);
			}

			int bsrcLen = baseSourcePath.Length;

			string zipDestinationSubDir = Path.Combine(zipDestination, arcFilename);

			//
			// Extract Zip archive and its entries to destination (callback as parameter)
			//
			string localEntryDest = "";
			string entryDirectory;
			ZipEntry entry;

			ZipInputStream s = new ZipInputStream(File.OpenRead(archive.TempFilename));

			try
			{
				try
				{
					while ((entry = ExtractZipEntry(ref s)) != null)
					{
						p(++nr, null);

						// Stops once more entries are read than the metadata records, so a count
						// of 0 extracts nothing and the last value of ret stays true.
						if (nr > archive.Metadata.NrOfFiles)
						{
							// useless metrics updating (avoid a flashing bar)
							break;
						}

						entryDirectory = Path.GetDirectoryName(entry.Name);

						if (zipDestination != null)
						{
							if (entryDirectory.ToLower(Config.CULTURE_INFO)
								.StartsWith(baseSourcePath.ToLower(Config.CULTURE_INFO)))
							{
								// Entries stored under the original absolute root are re-rooted:
								// with base "C:\data" and entry dir "C:\data\sub", the destination
								// becomes zipDestination + "\sub".
								localEntryDest = zipDestination + entryDirectory.Substring(bsrcLen);
							}
							else
							{
								localEntryDest = Path.Combine(zipDestinationSubDir, entryDirectory);
							}

							// Every computed destination must resolve inside zipDestination; an
							// entry that would escape it aborts the whole extraction through the
							// catch below.
							if (!IsWithinFolder(zipDestination, localEntryDest))
							{
								throw new FolderCryptException(StringsLib.S00012 + entry.Name);
							}
						}

						// A failed entry keeps ret false while the later entries are still extracted.
						ret = UncompressSingleEntry(ref s, entry, localEntryDest) && ret;
					}

					fileCount = nr;
				}
				catch (Exception ex)
				{
					// A count of -1 tells callers the extraction failed, as opposed to 0 extracted
					// files.
					this.fileCount = -1;
					this.operationsLog.Add(StringsLib.S00002 + ex.Message);
					this.errorMsg = ex.Message;

					Console.WriteLine(ex);

					ret = false;
				}
			}
			finally
			{
				if (s != null)
				{
					s.Close();
				}
			}

			return ret;
		}

		/// <summary>
		/// Tells whether a path lies inside a given folder (or is the folder itself).
		/// </summary>
		/// <param name="folder">Base folder.</param>
		/// <param name="path">Path to check.</param>
		/// <returns>True if <c>path</c> is inside <c>folder</c>.</returns>
		private static bool IsWithinFolder(string folder, string path)
		{
			// Both paths get exactly one trailing separator so "C:\out" does not match
			// "C:\outside\x" as a prefix, while the folder itself still matches.
			string root = Path.GetFullPath(folder)
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(path)
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// GetNextEntry wrapper method.
		/// </summary>
		/// <param name="inputStream">.zip archive input stream.</param>
		/// <returns>The extracted ZipEntry.</returns>
		private ZipEntry ExtractZipEntry(ref ZipInputStream inputStream)
		{
			ZipEntry localEntry = null;
			try
			{
				// A ZipException here is recorded and thrown on, so the caller's extraction fails
				// instead of ending as if the archive were finished.
				localEntry = inputStream.GetNextEntry();
				this.errorMsg = string.Empty;
			}
			catch (ZipException z)
			{
				string errMsg = string.Format(StringsLib.S00058, " ", z.Message);
				this.operationsLog.Add(errMsg);
				this.errorMsg = errMsg;
				throw new FolderCryptException(errMsg, z);
			}

			return localEntry;
		}

		/// <summary>
		/// extract a file from a .zip archive, given its relative path (from archive) - no GUI progress supported.
		/// </summary>
		/// <param name="archivePath">Full path of solid archive.</param>
		/// <param name="fileName">Relative path of file inside solid archive.</param>
		/// <param name="extractToPath">Destination path for extracted file.</param>
		/// <returns>true if the operation succeded.</returns>
		internal bool DecompressFile(string archivePath, string fileName, string extractToPath)
		{
			ZipInputStream s = null;
			bool retVal = false;

			try
			{
				s = new ZipInputStream(File.OpenRead(archivePath));

				ZipEntry entry;
				while ((entry = s.GetNextEntry()) != null)
				{
					if (entry.Name.Equals(fileName))
					{
						// uncompress given entry
						retVal = UncompressSingleEntry(ref s, entry, extractToPath);
						break;
					}
				}

				// If the loop ends without a match, entry is null here and this line throws, which
				// the catch below records as the error.
				operationsLog.Add(StringsLib.S00005 + entry.Name);

			}
			catch (Exception ex)
			{
				operationsLog.Add(ex.Message);
				errorMsg = ex.Message;
			}
			finally
			{
				if (s != null)
				{
					s.Close();
				}
			}

			return retVal;
		}

		/// <summary>
		/// Tests if a FolderCrypt file is actually corrupted or not. returns true if data appear to be uncorrupted.
		/// </summary>
		/// <param name="archivePath">FC archive fullpath.</param>
		/// <returns>True if appears uncorrupted.</returns>
		internal bool IsSolidArchiveValid(string archivePath)
		{
			FileStream s = null;
			bool ret = true;
			if (!File.Exists(archivePath))
				return false;

			try
			{
				s = File.OpenRead(archivePath);
				// A file that exists but is empty counts as corrupted; any non-empty file passes
				// this check.
				if (s.Length == 0)
				{
					ret = false;
				}

				operationsLog.Add(StringsLib.S00006);
			}
			catch (Exception e)
			{
				operationsLog.Add(StringsLib.S00007 + e.Message);
				errorMsg = e.Message;
				ret = false;
			}
			finally
			{
				if (s != null)
				{
					s.Close();
				}
			}

			return ret;
		}

		/// <summary>
		/// Extracts a single entry of a solid archive to a given dir.
		/// </summary>
		/// <param name="inputStream">The .zip archive input stream.</param>
		/// <param name="entry">The entry of the solid archive to extract.</param>
		/// <param name="localDestinationDir">Local destination dir.</param>
		/// <returns>True if the operation goes well.</returns>
		internal bool UncompressSingleEntry(ref ZipInputStream inputStream, ZipEntry entry, string localDestinationDir)
		{
			bool opStatus = false;
			string dirName = localDestinationDir;
			string fileName = Path.GetFileName(entry.Name);

			if (!Directory.Exists(dirName))
			{
				// Create the directory first.
				Directory.CreateDirectory(dirName);
			}


			string outFullname = Path.Combine(dirName, fileName);

			FileStream outputStream = null;

			// Open and write to the output file.
			if (outFullname.Length > 0)
			{
				try
				{
					outputStream = File.Create(outFullname);
				}
				catch (PathTooLongException)
				{
					operationsLog.Add(StringsLib.S00008);

					// Truncates the full path to 240 characters and keeps the extension, so
					// differing long names sharing a prefix overwrite one another.
					outFullname = outFullname.Substring(0, 240) + Path.GetExtension(outFullname);
					outputStream = File.Create(outFullname);

					operationsLog.Add(StringsLib.S00009 + outFullname);
					errorMsg = StringsLib.S00009 + outFullname;
				}
				catch (ArgumentException)
				{
					operationsLog.Add(">>> " + outFullname + StringsLib.S00010);

					// Names with invalid characters are all written to the same fallback name, so
					// later such entries in a folder replace earlier ones.
					outFullname = dirName + "\\InvalidCharsFound" + Path.GetExtension(outFullname);
					outputStream = File.Create(outFullname);

					operationsLog.Add(">>> " + StringsLib.S00011 + outFullname);
					errorMsg = StringsLib.S00011 + outFullname;
				}

				using (outputStream)
				{
					// 16K stream blocking
					int size;
					// 2 << 13 is 16384 bytes, a 16 KB copy buffer.
					byte[] buffer = new byte[2 << 13];

					try
					{
						while ((size = inputStream.Read(buffer, 0, buffer.Length)) > 0)
						{
							outputStream.Write(buffer, 0, size);
						}

						errorMsg = String.Empty;
						opStatus = true;
						operationsLog.Add(StringsLib.S00013 + outFullname);
					}
					catch (IOException)
					{
						operationsLog.Add(">>> " + StringsLib.S00012 + outFullname + ": IOException.");
						errorMsg = StringsLib.S00012 + outFullname + ": IOException.";
					}
					catch (ZipException z)
					{
						operationsLog.Add(">>> " + StringsLib.S00012 + outFullname + ": " + z.Message);
						errorMsg = StringsLib.S00012 + outFullname + ": " + z.Message;
					}
				} // end of using (FileStream outputStream)
			}

			return opStatus;
		}

		/// <summary>
		/// Build a compressing ZipOutputStream handler.
		/// </summary>
		/// <param name="createdArchivePath">The .zip archive to be created (fullpath).</param>
		/// <param name="compressionLevel">Solid archive (.zip format) compress level (0 - 9).</param>
		/// <returns>A ZipOutputStream handler.</returns>
		private ZipOutputStream GetZipOutputStream(string createdArchivePath, int compressionLevel)
		{
			// Every new output stream resets the file counter, so FileCount covers only the
			// archive created most recently.
			this.fileCount = 0;
			ZipOutputStream zipStream = new ZipOutputStream(File.Create(createdArchivePath));
			zipStream.SetLevel(compressionLevel);

			string fileName = Path.GetFileNameWithoutExtension(createdArchivePath);
			operationsLog.Add(StringsLib.S00014 + fileName);
			operationsLog.Add(StringsLib.S00015 + " = " + compressionLevel);

			return zipStream;
		}

		/// <summary>
		/// Finalize and close stream.
		/// </summary>
		/// <param name="zipOutputStream">The stream to be finalized.</param>
		private void CloseZipOutputStream(ZipOutputStream zipOutputStream)
		{
			if (zipOutputStream == null)
			{
				return;
			}

			// Finish writes the zip central directory; closing without it would leave an
			// unreadable archive.
			try
			{
				zipOutputStream.Finish();
			}
			finally
			{
				zipOutputStream.Close();
			}
		}

		/// <summary>
		/// Private recursive helper function for GUI-supported solid archive build.
		/// </summary>
		/// <param name="z">An Output ZIP stream.</param>
		/// <param name="d">The directory to be zipped up into <c>z</c>.</param>
		/// <param name="p">A <c>CallbackPoint</c> delegate for GUI support.</param>
		/// <param name="parentDir">Root folder of the archive.</param>
		private void CreateSolidArchive(ZipOutputStream z, DirectoryInfo d, CallbackPoint p, string parentDir)
		{
			// Files of a folder are added before its subfolders are walked, all relative to the
			// same root parentDir.
			CreateSolidArchive(z, d.FullName, p, parentDir);
			// Locate and recursively handle each subsidiary directory.
			var dirs = d.GetDirectories();
			foreach (var dirInfo in dirs)
			{
				this.CreateSolidArchive(z, dirInfo, p, parentDir);
			}
		}
	}
}

/*
 * Reads the entry list of a zip file once, at construction, skipping every entry named
 * foldercrypt.bin, and hands callers arrays of the remaining entries.
 */
using System;
using System.Collections;
using System.IO;

namespace FolderCryptLib
{
	using ICSharpCode.SharpZipLib.Zip;
	using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

	public sealed class ArchiveViewer
	{		
		private ArrayList zipEntries;
		private string zipPathname;

		public ArchiveViewer(string zippathname)
		{
			this.zipPathname = zippathname;
			zipEntries = new ArrayList();

			LoadActualArchiveEntries();
		}

		public ZipEntry[] GetArchiveEntries()
		{
			var entryArray = new ZipEntry[this.zipEntries.Count];
			// Each call builds a new array, so callers resizing or reordering it leave the stored
			// list unchanged.
			Array.Copy(zipEntries.ToArray(), entryArray, zipEntries.Count);

			return entryArray;
		}

		private void LoadActualArchiveEntries()
		{
			using (var zis = new ZipInputStream(File.OpenRead(this.zipPathname)))
			{
				ZipEntry entry;
				while ((entry = zis.GetNextEntry()) != null)
				{
					// Matching on the bare file name skips foldercrypt.bin in any subfolder; the
					// comparison is case-sensitive.
					string fileName = Path.GetFileName(entry.Name);
					if (!fileName.Equals("foldercrypt.bin"))
					{
						zipEntries.Add(entry);
					}
				}
			}
		}
	}
}

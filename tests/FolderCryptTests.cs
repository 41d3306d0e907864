/*
 * Drives FolderCryptLib the way a program does: encrypt a folder into an archive beside it, read
 * the archive's metadata into an ArchiveInfo, decrypt it to a zip at Filer.BuildTempDirPath, then
 * extract all of it or one entry. Other tests cover the options kept in the registry, the metadata
 * string layout, refusals during extraction and the Filer helpers. xUnit makes a new instance per
 * test, so each test gets its own parent folder, and the constructor and Dispose both delete the
 * options key.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FolderCryptLib;
using ICSharpCode.SharpZipLib.Zip;
using LLCryptoLib.Crypto;
using LLCryptoLib.Shred;
using Registry = Microsoft.Win32.Registry;
using Xunit;

namespace Security.Tests
{
	/// <summary>
	/// The library as a program joins it; each test starts with no stored options.
	/// </summary>
	public class FolderCryptTests : IDisposable
	{
		private const string Marker = "The quarterly figures stay private";
		/// <summary>
		/// The key that is deleted around each test; the tests rely on RegistryOptions keeping its
		/// values beneath it.
		/// </summary>
		private const string OptionsKey = @"SOFTWARE\GarreZa Software\Folder Crypt\Options";
		private readonly string parent = TestDirs.Create();

		public FolderCryptTests()
		{
			// Clearing in the constructor as well removes values left by a run that stopped before
			// Dispose; DeleteSubKeyTree with false does not throw when the key is absent.
			Dispose();
		}

		public void Dispose()
		{
			Registry.CurrentUser.DeleteSubKeyTree(OptionsKey, false);
		}

		/// <summary>
		/// Discards all progress; the tests only check results.
		/// </summary>
		private static void Progress(int value, string message)
		{
		}

		/// <summary>docs/a.txt (over 1 KB once zipped), docs/sub/b.txt and docs/sub/c.txt.</summary>
		private string MakeFolder()
		{
			string folder = Path.Combine(parent, "docs");
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			byte[] noise = new byte[3000];
			// The fixed seed gives the same bytes on every run; 3000 random bytes become 4000
			// Base64 characters, which compress poorly.
			new Random(7).NextBytes(noise);
			File.WriteAllText(Path.Combine(folder, "a.txt"), Marker + Convert.ToBase64String(noise));
			File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), Marker + " in a subfolder");
			File.WriteAllText(Path.Combine(folder, "sub", "c.txt"), "short");
			return folder;
		}

		private static ArchiveInfo NewArchive(string folder, bool recurse)
		{
			// The archive path is the folder path plus Config.DEFAULT_EXT, so the archive sits
			// beside the folder in parent.
			ArchiveInfo archive = new ArchiveInfo(folder + Config.DEFAULT_EXT, true);
			archive.Password = "open sesame";
			archive.Recurse = recurse;
			archive.Metadata.Algorithm = StreamAlgorithmFactory.Create("AES");
			return archive;
		}

		private static ArchiveInfo Encrypt(string folder)
		{
			ArchiveInfo archive = NewArchive(folder, true);
			// Asserting here makes a failed encryption fail the test at its setup rather than at a
			// later step.
			Assert.True(CryptFilerFactory.CreateFiler().EncryptFolder(archive, Progress));
			return archive;
		}

		private static ArchiveInfo ToOpen(CryptFiler filer, string path, string password)
		{
			// Opens an existing archive from its stored metadata, as a program does, and only then
			// sets the password.
			ArchiveInfo archive = new ArchiveInfo(path, filer.GetMetadata(path));
			archive.Password = password;
			return archive;
		}

		[Fact]
		public void EncryptFolderThenDecryptAndExtractRestoresEveryFile()
		{
			string folder = MakeFolder();
			ArchiveInfo archive = Encrypt(folder);

			byte[] encrypted = File.ReadAllBytes(archive.FullName);
			// A plain zip starts with "PK"; its absence, and the absence of the marker text, show
			// the zip was encrypted.
			Assert.NotEqual("PK", Encoding.ASCII.GetString(encrypted, 0, 2));
			Assert.DoesNotContain(Marker, Encoding.ASCII.GetString(encrypted));

			CryptFiler filer = CryptFilerFactory.CreateFiler();
			CryptFileInfo meta = filer.GetMetadata(archive.FullName);
			// The metadata records the algorithm, the three files, the folder flag, the folder's
			// parent as initial directory and -1 as the compression level when none was set.
			Assert.Equal("AES", meta.Algorithm.ToString());
			Assert.Equal(3, meta.NrOfFiles);
			Assert.True(meta.IsFolder);
			Assert.Equal(parent, meta.InitialDirectory);
			Assert.Equal(-1, meta.CompressionLevel);

			string dest = TestDirs.Create();
			ArchiveInfo toOpen = ToOpen(filer, archive.FullName, "open sesame");
			Assert.NotNull(filer.DecryptFolder(toOpen, Progress));
			Assert.True(filer.ExtractFromSolidArchive(toOpen, dest, Progress));
			Assert.Equal(3, filer.ProcessedFiles);
			foreach (string name in new[] { "a.txt", "sub/b.txt", "sub/c.txt" })
			{
				// Full extraction re-creates the folder name, so each file lands under dest/docs.
				Assert.Equal(File.ReadAllText(Path.Combine(folder, name)), File.ReadAllText(Path.Combine(dest, "docs", name)));
			}

			string small = Path.Combine(parent, "small");
			Directory.CreateDirectory(small);
			File.WriteAllText(Path.Combine(small, "note.txt"), Marker);
			// A folder holding only one short file must encrypt as well.
			Assert.True(CryptFilerFactory.CreateFiler().EncryptFolder(NewArchive(small, true), Progress));
		}

		[Fact]
		public void WrongPasswordFailsWithAnErrorMessage()
		{
			ArchiveInfo archive = Encrypt(MakeFolder());
			CryptFiler filer = CryptFilerFactory.CreateFiler();

			Assert.Null(filer.DecryptFolder(ToOpen(filer, archive.FullName, "guess"), Progress));
			Assert.Equal(StringsLib.S00048, filer.ErrorMessage);
			// Nothing is left at the temp path where a decrypted zip would be written.
			Assert.False(File.Exists(Filer.BuildTempDirPath(archive.FullName)));
		}

		[Fact]
		public void ViewerListsTheDecryptedArchiveAndOneFileIsTaken()
		{
			string folder = MakeFolder();
			ArchiveInfo archive = Encrypt(folder);
			CryptFiler filer = CryptFilerFactory.CreateFiler();
			// On success DecryptFolder returns the path of the decrypted zip, which ArchiveViewer
			// reads.
			string temp = filer.DecryptFolder(ToOpen(filer, archive.FullName, "open sesame"), Progress);

			ZipEntry[] entries = new ArchiveViewer(temp).GetArchiveEntries();
			// Entry names are relative to the encrypted folder and use forward slashes, even
			// though full extraction puts them under dest/docs.
			Assert.Equal(new[] { "a.txt", "sub/b.txt", "sub/c.txt" }, entries.Select(e => e.Name).OrderBy(n => n));

			string dest = TestDirs.Create();
			// Reads the zip decrypted above and writes the entry by its file name alone, dropping
			// "sub/".
			Assert.True(filer.ExtractFileFromSolidArchive("sub/b.txt", archive.FullName, dest));
			Assert.Equal(File.ReadAllText(Path.Combine(folder, "sub", "b.txt")), File.ReadAllText(Path.Combine(dest, "b.txt")));
			Assert.False(filer.ExtractFileFromSolidArchive("missing.txt", archive.FullName, dest));
		}

		[Fact]
		public void DeleteOriginalShredsTheTreeOrDeletesOnlyTheFolderFiles()
		{
			string folder = MakeFolder();
			ArchiveInfo shredded = NewArchive(folder, true);
			shredded.DeleteOriginal = true;
			shredded.Shredding = AvailableShred.ThreePasses;
			CryptFiler filer = CryptFilerFactory.CreateFiler();
			Assert.True(filer.EncryptFolder(shredded, Progress));
			Assert.False(Directory.Exists(folder));
			Assert.Contains(string.Format(StringsLib.S00059, ShredMethods.Get(AvailableShred.ThreePasses).Name), filer.Log.Cast<string>());

			MakeFolder();
			// Holding b.txt open with FileShare.None makes its deletion fail, so
			// DeleteFolderRecurse returns false and the file stays.
			using (File.Open(Path.Combine(folder, "sub", "b.txt"), FileMode.Open, FileAccess.Read, FileShare.None))
			{
				Assert.False(new Deleter(AvailableShred.Zeros, new StringCollection()).DeleteFolderRecurse(new DirectoryInfo(folder), null));
			}
			Assert.True(File.Exists(Path.Combine(folder, "sub", "b.txt")));
			Directory.Delete(folder, true);

			File.Delete(shredded.FullName);
			MakeFolder();
			// Without Recurse only the top-level files are deleted after encryption; sub and its
			// files stay.
			ArchiveInfo shallow = NewArchive(folder, false);
			shallow.DeleteOriginal = true;
			Assert.True(CryptFilerFactory.CreateFiler().EncryptFolder(shallow, Progress));
			Assert.False(File.Exists(Path.Combine(folder, "a.txt")));
			Assert.True(File.Exists(Path.Combine(folder, "sub", "b.txt")));
		}

		[Fact]
		public void OptionDefaultsAndRoundTrip()
		{
			RegistryOptions defaults = new RegistryOptions();
			Assert.True(defaults.AreMetadataEnabled && defaults.SplashScreen && defaults.DataLossWarning);
			Assert.True(defaults.ToolbarShowOption && defaults.ToolbarTextOption);
			Assert.False(defaults.ShredByDefault);
			Assert.Equal("en-US", defaults.Language);
			Assert.Equal(-1, defaults.CompressionLevel);
			Assert.Equal(Config.DEFAULT_CLIENT_SIZE, defaults.ClientSize);
			Assert.Equal(Point.Empty, defaults.WindowLocation);

			defaults.AreMetadataEnabled = false;
			defaults.SplashScreen = false;
			defaults.DataLossWarning = false;
			defaults.ToolbarShowOption = false;
			defaults.ToolbarTextOption = false;
			defaults.ShredByDefault = true;
			defaults.Language = "it-IT";
			defaults.EncryptionAlgo = 2;
			defaults.ShreddingAlgo = 1;
			defaults.CompressionLevel = 9;
			defaults.ClientSize = new Size(400, 300);
			defaults.WindowLocation = new Point(10, 20);
			defaults.PreferredListview = 3;
			Assert.True(!defaults.AreMetadataEnabled && defaults.ShredByDefault);
			Assert.Equal(new[] { 9, 3 }, new[] { defaults.CompressionLevel, defaults.PreferredListview });
			Assert.Equal(new Point(10, 20), defaults.WindowLocation);
			Assert.Equal(new Size(400, 300), defaults.ClientSize);

			// A new instance reads back every value set above, so each setter writes to the
			// registry at once.
			RegistryOptions stored = new RegistryOptions();
			Assert.False(stored.AreMetadataEnabled || stored.SplashScreen || stored.DataLossWarning);
			Assert.False(stored.ToolbarShowOption || stored.ToolbarTextOption);
			Assert.True(stored.ShredByDefault);
			Assert.Equal("it-IT", stored.Language);
			Assert.Equal(new[] { 2, 1, 9, 3 }, new[] { stored.EncryptionAlgo, stored.ShreddingAlgo, stored.CompressionLevel, stored.PreferredListview });
			Assert.Equal(new Size(400, 300), stored.ClientSize);
			Assert.Equal(new Point(10, 20), stored.WindowLocation);

			// SetLanguage changes the thread's cultures; both are restored in finally so later
			// tests on this thread keep theirs.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Config.SetLanguage(stored);
				Assert.Equal("it-IT", Thread.CurrentThread.CurrentUICulture.Name);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
				Thread.CurrentThread.CurrentUICulture = uiCulture;
			}

			// Setting a value back to true is stored too, not just the change away from the
			// default.
			defaults.AreMetadataEnabled = true;
			Assert.True(new RegistryOptions().AreMetadataEnabled);
		}

		[Fact]
		public void WithoutTheMetadataOptionTheCallerNamesTheAlgorithm()
		{
			new RegistryOptions().AreMetadataEnabled = false;
			ArchiveInfo archive = Encrypt(MakeFolder());

			CryptFiler filer = CryptFilerFactory.CreateFiler();
			ArchiveInfo toOpen = ToOpen(filer, archive.FullName, "open sesame");
			// With metadata off, the archive stores no algorithm, decryption fails, and it
			// succeeds once the caller supplies AES.
			Assert.Null(toOpen.Metadata.Algorithm);
			Assert.Null(filer.DecryptFolder(toOpen, Progress));

			toOpen.Metadata.Algorithm = StreamAlgorithmFactory.Create("AES");
			Assert.NotNull(filer.DecryptFolder(toOpen, Progress));
			Assert.True(filer.ExtractFromSolidArchive(toOpen, TestDirs.Create(), Progress));
		}

		[Fact]
		public void MetadataStringAndItsOlderLayouts()
		{
			// Fields are separated by ';': algorithm, file count, File or Folder, initial
			// directory, compression level; ToString writes the same string back.
			CryptFileInfo full = new CryptFileInfo("TripleDES;4;File;/data;9");
			Assert.True(full.IsValid);
			Assert.Equal("TripleDES", full.Algorithm.ToString());
			Assert.Equal(4, full.NrOfFiles);
			Assert.False(full.IsFolder);
			Assert.Equal("/data", full.InitialDirectory);
			Assert.Equal(9, full.CompressionLevel);
			Assert.Equal("TripleDES;4;File;/data;9", full.ToString());

			// The older three-field layout still parses: "null" gives no algorithm, "x" gives 0
			// files, and the missing fields give a null directory and level -1.
			CryptFileInfo old = new CryptFileInfo("null;x;Folder");
			Assert.True(old.IsValid);
			Assert.Null(old.Algorithm);
			Assert.Equal(0, old.NrOfFiles);
			Assert.True(old.IsFolder);
			Assert.Null(old.InitialDirectory);
			Assert.Equal(-1, old.CompressionLevel);

			// The first argument is the initial directory and true marks a folder;
			// ToStringWOAlgorithm writes "null" in the algorithm's place.
			CryptFileInfo unknownDir = new CryptFileInfo("Unknown", true);
			unknownDir.NrOfFiles = 2;
			unknownDir.CompressionLevel = 5;
			Assert.Equal("null;2;Folder;Unknown;5", unknownDir.ToStringWOAlgorithm());

			Assert.False(new CryptFileInfo(null).IsValid);
			// Fewer than three fields make the string invalid, as does null.
			Assert.False(new CryptFileInfo("AES;1").IsValid);
		}

		[Fact]
		public void ExtractionRefusesEntryOutsideDestinationMissingTempAndReadOnlyDestination()
		{
			string path = Path.Combine(parent, "evil" + Config.DEFAULT_EXT);
			ArchiveInfo archive = new ArchiveInfo(path, new CryptFileInfo("AES;1;Folder;" + parent));
			CryptFiler filer = CryptFilerFactory.CreateFiler();
			string dest = TestDirs.Create();

			// No decrypted zip exists at the temp path yet, so extraction fails with S00022.
			Assert.False(filer.ExtractFromSolidArchive(archive, dest, Progress));
			Assert.Equal(StringsLib.S00022, filer.ErrorMessage);

			using (ZipOutputStream zip = new ZipOutputStream(File.Create(Filer.BuildTempDirPath(path))))
			{
				// An entry whose name climbs out of the destination must be refused, with nothing
				// written beside dest.
				zip.PutNextEntry(new ZipEntry("../../escaped.txt"));
				zip.Write(new byte[] { 65 }, 0, 1);
			}
			Assert.False(filer.ExtractFromSolidArchive(archive, dest, Progress));
			Assert.StartsWith(StringsLib.S00012, filer.ErrorMessage);
			Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(dest), "escaped.txt")));

			// One component of this path is a file, so the destination cannot be created and the
			// log names it followed by S00019.
			string notWritable = Path.Combine(dest, "file.txt", "sub");
			File.WriteAllText(Path.Combine(dest, "file.txt"), "a file, not a folder");
			Assert.False(filer.ExtractFromSolidArchive(archive, notWritable, Progress));
			Assert.Contains(notWritable + StringsLib.S00019, filer.Log.Cast<string>());
		}

		[Fact]
		public void TruncatedEntryHeaderOrDamagedDataFailsExtraction()
		{
			string path = Path.Combine(parent, "damaged" + Config.DEFAULT_EXT);
			string temp = Filer.BuildTempDirPath(path);
			CryptFiler filer = CryptFilerFactory.CreateFiler();
			byte[] text = Encoding.ASCII.GetBytes(Marker);
			foreach (bool truncate in new[] { true, false })
			{
				using (ZipOutputStream zip = new ZipOutputStream(File.Create(temp)))
				{
					foreach (string name in new[] { "a.txt", "b.txt" })
					{
						// Stored entries keep the marker bytes in the zip unchanged, so the
						// damaged pass can find and alter them in place.
						zip.PutNextEntry(new ZipEntry(name) { CompressionMethod = CompressionMethod.Stored });
						zip.Write(text, 0, text.Length);
					}
				}
				byte[] bytes = File.ReadAllBytes(temp);
				// ASCII decoding gives one character per byte, so indexes in raw match indexes in
				// bytes.
				string raw = Encoding.ASCII.GetString(bytes);
				if (truncate)
				{
					Array.Resize(ref bytes, raw.IndexOf("PK\u0003\u0004", 4) + 10);
				}
				else
				{
					// XOR with 0x20 flips ASCII case, turning the marker's "h" into "H", so the
					// stored data no longer matches its checksum.
					bytes[raw.IndexOf(Marker) + 1] ^= 0x20;
				}
				File.WriteAllBytes(temp, bytes);

				string dest = TestDirs.Create();
				// Single-entry extraction of a.txt succeeds only when the damage lies in the other
				// entry's header; full extraction fails in both passes.
				Assert.Equal(truncate, filer.ExtractFileFromSolidArchive("a.txt", path, dest));
				Assert.False(filer.ExtractFromSolidArchive(new ArchiveInfo(path, new CryptFileInfo("AES;2;Folder;" + parent)), dest, Progress));
			}
		}

		[Fact]
		public void FolderHelpers()
		{
			string folder = MakeFolder();
			long top = new FileInfo(Path.Combine(folder, "a.txt")).Length;
			long all = top + new FileInfo(Path.Combine(folder, "sub", "b.txt")).Length + 5;
			Assert.Equal(top, Filer.ComputeArchiveSize(NewArchive(folder, false)));
			// Recursive size adds b.txt and the 5 bytes of "short" in c.txt to a.txt;
			// non-recursive counts a.txt alone.
			Assert.Equal(all, Filer.ComputeArchiveSize(NewArchive(folder, true)));
			Assert.Equal(1, Filer.FolderFileCount(new DirectoryInfo(folder), false));
			Assert.Equal(3, Filer.FolderFileCount(new DirectoryInfo(folder), true));

			CryptFiler filer = CryptFilerFactory.CreateFiler();
			FileInfo readOnly = new FileInfo(Path.Combine(folder, "sub", "c.txt"));
			readOnly.Attributes = FileAttributes.ReadOnly;
			// TouchFolder clears the read-only attribute down the tree and returns false for a
			// folder that does not exist.
			Assert.True(filer.TouchFolder(new DirectoryInfo(folder), true));
			readOnly.Refresh();
			Assert.Equal(0, (int)(readOnly.Attributes & FileAttributes.ReadOnly));
			Assert.False(filer.TouchFolder(new DirectoryInfo(Path.Combine(folder, "gone")), true));

			string target = TestDirs.Create();
			File.WriteAllText(Path.Combine(target, "a.txt"), "older");
			// MoveFile replaces the existing a.txt in the target; its "older" text is overwritten
			// with the marker text.
			Assert.True(filer.MoveFile(Path.Combine(folder, "a.txt"), target));
			Assert.StartsWith(Marker, File.ReadAllText(Path.Combine(target, "a.txt")));
			Assert.False(File.Exists(Path.Combine(folder, "a.txt")));
			Assert.False(Filer.IsReadOnly(target));
			// A path that does not exist counts as read-only.
			Assert.True(Filer.IsReadOnly(Path.Combine(folder, "gone")));

			// The files of sub are moved up into its parent and sub itself is removed.
			filer.RestoreFilesFromTempFolder(Path.Combine(folder, "sub"));
			Assert.False(Directory.Exists(Path.Combine(folder, "sub")));
			Assert.Equal(new[] { "b.txt", "c.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));

			string leftover = Path.Combine(Filer.TempDir, "leftover.tmp");
			File.WriteAllText(leftover, "stale");
			// ClearTempDir removes files left in Filer.TempDir.
			Filer.ClearTempDir();
			Assert.False(File.Exists(leftover));
		}
	}
}

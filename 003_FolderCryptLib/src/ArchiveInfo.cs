using System.IO;

namespace FolderCryptLib
{
	using LLCryptoLib.Shred;

	/// <summary>
	/// OOP style wrapper of Foldercrypt archive metadata.
	/// </summary>
	public class ArchiveInfo
	{
		/// <summary>
		/// Encrypted archive fullpath.
		/// </summary>
		protected string archiveName;

		/// <summary>
		/// Archive fullpath (temporary file).
		/// </summary>
		protected string archiveTempName;

		/// <summary>
		/// FC archive password.
		/// </summary>
		protected string archivePassword;

		/// <summary>
		/// Archive base path.
		/// </summary>
		protected string archiveBasePath;

		/// <summary>
		/// Is the archive encrypted?
		/// </summary>
		protected bool isEncrypted;

		/// <summary>
		/// Recursively archive a folder?
		/// </summary>
		protected bool isRecursive;

		/// <summary>
		/// Delete original files and/or folders?
		/// </summary>
		protected bool isOriginalDeleted;

		/// <summary>
		/// Shredding method on original files and/or folders.
		/// </summary>
		protected AvailableShred shredMethod;

		/// <summary>
		/// Archive metadata.
		/// </summary>
		private CryptFileInfo metadata;

		/// <summary>
		/// Build a new instance given an archive name and its metadata.
		/// </summary>
		/// <param name="fileName">Archive fullpath.</param>
		/// <param name="metadata">Archive metadata.</param>
		public ArchiveInfo(string fileName, CryptFileInfo metadata)
		{
			InitArchive(fileName);

			this.metadata = metadata;
		}

		/// <summary>
		/// Initializes a new instance of the ArchiveInfo class, given an archive name and a flag to set the archive as single file or folder.
		/// </summary>
		/// <param name="fileName">Archive fullpath.</param>
		/// <param name="folder">True if the the archive is a folder, false if it` is a single file.</param>
		public ArchiveInfo(string fileName, bool folder)
		{
			InitArchive(fileName);

			// The metadata's initial directory is the folder holding the archive, which SourcePath
			// then joins with the archive name.
			this.metadata = new CryptFileInfo(Path.GetDirectoryName(fileName), folder);
		}

		public bool Encrypted
		{
			get
			{
				return this.isEncrypted;
			}
			set
			{
				isEncrypted = value;
			}
		}

		public string Password
		{
			get
			{
				return this.archivePassword;
			}
			set
			{
				archivePassword = value;
			}
		}

		public string TempFilename
		{
			get
			{
				return archiveTempName;
			}
			set
			{
				archiveTempName = value;
			}
		}

		public string BasePath
		{
			get
			{
				return archiveBasePath;
			}
		}

		public string Name
		{
			get
			{
				return Path.GetFileName(FullName);
			}
		}

		public string FullName
		{
			get
			{
				return archiveName;
			}
		}

		public string DestinationDir
		{
			get
			{
				return Path.GetDirectoryName(archiveName);
			}
			set
			{
				// Only the folder part changes; the archive file name is kept.
				string fileName = Path.GetFileName(this.archiveName);
				this.archiveName = Path.Combine(value, fileName);
			}
		}

		public string SourcePath
		{
			get
			{
				// The source folder is the metadata initial directory plus the archive name
				// without its last extension, so "C:\a\docs.crypt" maps to "C:\a\docs".
				string sourceFolderFullpath = this.Metadata.InitialDirectory
					+ Path.DirectorySeparatorChar
					+ Path.GetFileNameWithoutExtension(this.archiveName);

				return sourceFolderFullpath;
			}
		}

		/// <summary>
		/// Recursively archive a folder?
		/// </summary>
		public bool Recurse
		{
			get
			{
				return this.isRecursive;
			}
			set
			{
				this.isRecursive = value;
			}
		}

		/// <summary>
		/// Delete original files and/or folders?
		/// </summary>
		public bool DeleteOriginal
		{
			get
			{
				return this.isOriginalDeleted;
			}
			set
			{
				this.isOriginalDeleted = value;
			}
		}

		/// <summary>
		/// Shredding method on original files and/or folders.
		/// </summary>
		public AvailableShred Shredding
		{
			get
			{
				return this.shredMethod;
			}
			set
			{
				this.shredMethod = value;
			}
		}

		/// <summary>
		/// Source folder reference via a System DirectoryInfo object.
		/// </summary>
		public DirectoryInfo SourceFolderInfo
		{
			get
			{
				return new DirectoryInfo(SourcePath);
			}
		}

		public CryptFileInfo Metadata
		{
			get
			{
				return this.metadata;
			}
			set
			{
				this.metadata = value;
			}
		}

		private void InitArchive(string fileName)
		{
			archiveBasePath = Path.GetDirectoryName(fileName);
			archiveName = fileName;
			// The temp name starts equal to the archive name until a caller sets a separate
			// temporary path.
			archiveTempName = fileName;

			// New archives default to encrypted with no shredding of the originals.
			isEncrypted = true;
			shredMethod = AvailableShred.NoShred;
		}

		public override string ToString()
		{
			return "ArchiveInfo: "
				+ Name
				+ " [PWD=" + Password
				+ "] [RECURSE=" + Recurse
				+ "] [SHRED=" + shredMethod
				+ "] [SOURCE=" + SourcePath + "]";
		}
	}
}

using System;
using System.Text;
using LLCryptoLib.Crypto;

namespace FolderCryptLib
{
	/// <summary>
	/// File container Metadata.
	/// </summary>
	public sealed class CryptFileInfo
	{
		/// <summary>
		/// Encrypted archive contains files or a folder?
		/// </summary>
		private bool isFolder;

		/// <summary>
		/// Encryption algorithm reference.
		/// </summary>
		private IStreamAlgorithm algorithmInstance = null;

		/// <summary>
		/// Nr. of files compacted into encrypted archive.
		/// </summary>
		private int filesInArchive;

		/// <summary>
		/// Absolute pathname root of encrypted archive.
		/// </summary>
		private string initialDirectory;

		/// <summary>
		/// Zip compression level.
		/// </summary>
		private sbyte compressionLevel;

		/// <summary>
		/// Is metadata estracted from a valid string?
		/// </summary>
		private bool isValid;

		/// <summary>
		/// Build a new CryptFileInfo Metadata instance.
		/// </summary>
		/// <param name="originalDir">Absolute pathname root of encrypted archive.</param>
		/// <param name="isArchiveFolder">True if the archive contains a folder.</param>
		public CryptFileInfo(string originalDir, bool isArchiveFolder)
		{
			this.initialDirectory = originalDir;
			this.isFolder = isArchiveFolder;
			// -1 marks the compression level as unset; BuildStream writes the level only when it
			// is above 0.
			this.compressionLevel = -1;
		}

		public CryptFileInfo(string infostring)
		{
			try
			{
				Extract(infostring);

				// Any parse failure, including fewer than three fields, leaves the metadata marked
				// invalid instead of throwing.
				isValid = true;
			}
			catch
			{
				isValid = false;
			}
		}

		/// <summary>
		/// Get if metadata are valid or not.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return isValid;
			}
		}
		
		public bool IsFolder
		{
			get
			{
				return this.isFolder;
			}
			set
			{
				this.isFolder = value;
			}
		}
		
		public IStreamAlgorithm Algorithm
		{
			get
			{
				return this.algorithmInstance;
			}
			set
			{
				this.algorithmInstance = value;
			}
		}

		public string InitialDirectory
		{
			get
			{
				return this.initialDirectory;
			}
			set
			{
				this.initialDirectory = value;
			}
		}

		/// <summary>
		/// Nr. of files compacted into encrypted archive.
		/// </summary>
		public int NrOfFiles
		{
			get
			{
				return this.filesInArchive;
			}
			set
			{
				this.filesInArchive =value;
			}
		}

		/// <summary>
		/// Zip compression level.
		/// </summary>
		public sbyte CompressionLevel
		{
			get
			{
				return this.compressionLevel;
			}
			set 
			{
				this.compressionLevel = value;
			}
		}


		/// <summary>
		/// Get ;-separated instance members, without algorithm name.
		/// </summary>
		public string ToStringWOAlgorithm()
		{
			return BuildStream("null");
		}

		/// <summary>
		/// get ;-separated instance members.
		/// </summary>
		public override string ToString()
		{
			// Requires Algorithm to be set; ToStringWOAlgorithm writes the literal "null" instead.
			return BuildStream(this.algorithmInstance.ToString());
		}

		/// <summary>
		/// Get ;-separated instance members.
		/// </summary>
		/// <param name="algo">Algorithm name.</param>
		private string BuildStream(string algo)
		{
			StringBuilder buff = new StringBuilder();

			buff.Append(algo);
			buff.Append(";");
			buff.Append(Convert.ToString(this.filesInArchive));
			buff.Append(";");
			buff.Append(FileOrFolder);

			// Directory "Unknown" is left out so the string keeps the older three-field layout,
			// unless a compression level follows it.
			if (this.initialDirectory != "Unknown" || compressionLevel > 0)  // old style archives
			{
				buff.Append(";");
				buff.Append(this.initialDirectory);
			}

			if (compressionLevel > 0)
			{
				buff.Append(";");
				buff.Append(Convert.ToString(compressionLevel));
			}

			return buff.ToString();
		}

		/// <summary>
		/// Returns Folder or File.
		/// </summary>
		string FileOrFolder
		{
			get
			{
				string fileOrFolder = "File";
				if (isFolder)
				{
					fileOrFolder = "Folder";
				}
				return fileOrFolder;
			}
		}
		
		/// <summary>
		/// This method works fine every new FolderCrypt metadata format.
		/// </summary>
		/// <param name="s">Metadata string.</param>
		private void Extract(string s)
		{
			// Fields are Algorithm;NrOfFiles;FileOrFolder;InitialDirectory;CompressionLevel;
			// directories containing ';' would shift the later fields.
			string[] tokens = s.Split(';');

			// up to 5 tokens available
			if (tokens.Length > 0)
			{
				this.algorithmInstance = StreamAlgorithmFactory.Create(tokens[0]);	//Algorithm

				try 
				{
					filesInArchive = Int32.Parse(tokens[1]);				//Nr. of Files		                    
				}
				catch (FormatException f)
				{
					Console.WriteLine("Error reading metadata nr of files: "+f.Message);
					filesInArchive = 0;
				}
				catch (OverflowException o)
				{
					Console.WriteLine("Error reading metadata nr of files: "+o.Message);
					// An overflowing count becomes Int32.MaxValue so the extraction limit never
					// cuts the archive short.
					filesInArchive = Int32.MaxValue;
				}
               
				if (tokens[2].Equals("File"))									//FILE OR FOLDER
				{
					isFolder = false;
				}
				else
				{
					// Any kind other than exactly "File" is read as a folder.
					isFolder = true;
				}
			
				if (tokens.Length > 3)											//initialDirectory
				{
					this.initialDirectory = tokens[3];
				}
				else
				{
					this.initialDirectory = null;
				}
                
				if (tokens.Length > 4)
				{
					// zip compress level extraction
					sbyte lev = -1;
					try
					{
						// An unparsable level stays -1, the same as a missing one.
						lev = sbyte.Parse(tokens[4]);
					}
					catch (Exception ex)
					{
						Console.WriteLine("Error reading metadata compression level: "
							+ ex.Message);
					}
					compressionLevel = lev;
				}
				else
				{
					compressionLevel = -1;
				}
			}

			//
			// NEW FOLDERCRYPT METADATA FORMAT (up to 5 fields available):
			//
			// Algorithm;NrOfFiles;FileOrFolder ;initialDirectory;CompressionLevel 
			//       
		}
	}
}

/*
 * Holds the program's user options, which live in one per-user registry key accessed through
 * WinRegistry. Every value is read once when the object is built and cached in fields, and the
 * getters return only those fields. The setters write a string to the same key and update their
 * field, so an instance sees its own writes but not those made by other instances. Integers are
 * stored as decimal text, booleans as "1" or "0", and points and sizes as a single "X-Y" string.
 * CryptFilerFactory builds a fresh instance to read AreMetadataEnabled each time it creates a
 * filer.
 */
using System;
using AxsUtils.Win32;
using System.Drawing;


namespace FolderCryptLib
{
	public sealed class RegistryOptions
	{
		/// <summary>
		/// Key path shared by every GetHKCUValue and SetHKCUValue call in this class.
		/// </summary>
		private const string OptionsKey = "GarreZa Software\\Folder Crypt\\Options";

		private int encryptionAlgo;
		private int shreddingOption;
		private int language;
		private int fileListView;
		private bool msk_dataLoss;
		private bool msk_toolbarText;
		private bool msk_toolbarShow;
		private bool shredByDefault;
		private bool splashScreen;
		private bool metadata;
		/// <summary>
		/// Defaults to -1 when the value is absent. The int read from the registry is narrowed to
		/// sbyte by a plain cast.
		/// </summary>
		private sbyte compressionLevel;
		private Size clientSize;
		private Point windowLocation;

		/// <summary>
		/// Reads every option from the registry, under the value names the setters write.
		/// </summary>
		public RegistryOptions()
		{
			encryptionAlgo = GetOptionValue("Encryption", 0);
			shreddingOption = GetOptionValue("ShreddingMethod", 0);
			language = GetOptionValue("Lang", 0);
			fileListView = GetOptionValue("FileView", 0);
			compressionLevel = (sbyte)GetOptionValue("CompressionLvl", -1);
			msk_dataLoss = GetTrueOption("LossWarning");
			msk_toolbarText = GetTrueOption("ToolbarText");
			msk_toolbarShow = GetTrueOption("ToolbarShow");
			// Unlike the options read with GetTrueOption, DefaultShred defaults to false. An
			// absent value gives 0, and only a stored 1 turns it on.
			shredByDefault = GetOptionValue("DefaultShred", 0) == 1;
			splashScreen = GetTrueOption("SplashScreen");
			metadata = GetTrueOption("EnableMetadata");
			// A failed read gives Point.Empty, which becomes Size.Empty here and makes the
			// ClientSize getter fall back to Config.DEFAULT_CLIENT_SIZE.
			clientSize = new Size(ReadPoint("ClientSize"));
			windowLocation = ReadPoint("WindowLocation");
		}

		/// <summary>
		/// The setters write to the registry only when the value differs from the cached field, and
		/// then update the field.
		/// </summary>
		public bool AreMetadataEnabled
		{
			set
			{
				string strValue = "1";
				if (metadata != value)
				{
					if (!value)
					{
						strValue = "0";
					}
					WinRegistry.SetHKCUValue(OptionsKey, "EnableMetadata", strValue);
					metadata = value;
				}
			}
			get { return metadata; }
		}

		public bool SplashScreen
		{
			set
			{
				string strValue = "1";
				if (splashScreen != value)
				{
					if (!value)
					{
						strValue = "0";
					}
					WinRegistry.SetHKCUValue(OptionsKey, "SplashScreen", strValue);
					splashScreen = value;
				}
			}
			get { return splashScreen; }
		}

		public string Language
		{
			set
			{
				// Any name starting with "it" stores 1040 and anything else stores 0, so "it-IT"
				// round-trips while "en-GB" reads back as "en-US". Unlike the boolean setters,
				// this one writes on every call.
				if (value.StartsWith("it")) 
				{ 
					language = 1040; 
				}
				else 
				{ 
					language = 0; 
					
				}
				
				WinRegistry.SetHKCUValue(OptionsKey, "Lang", Convert.ToString(language));
			}
			get { return LanguageToName(language); }
		}

		public bool DataLossWarning
		{
			set
			{
				// Starts from "0" and switches to "1" for true, which yields the same stored text
				// as the other boolean setters.
				string strValue = "0";
				if (msk_dataLoss != value)
				{
					if (value)
						strValue = "1";

					WinRegistry.SetHKCUValue(OptionsKey, "LossWarning", strValue);
					msk_dataLoss = value;
				}
			}
			get { return msk_dataLoss; }
		}

		public Size ClientSize
		{
			set
			{
				// The width and height go through the X-Y point format, so a 640 by 480 size is
				// stored as "640-480".
				Point pos = new Point(value.Width, value.Height);
				WritePoint("ClientSize", pos);
				clientSize = value;
			}
			get
			{
				Size size;
				// Size.Empty also comes from a stored "0-0", so a zero size is never returned.
				if (clientSize != Size.Empty)
					size = clientSize;
				else
					size = Config.DEFAULT_CLIENT_SIZE;

				return size;
			}
		}

		public bool ToolbarShowOption
		{
			set
			{
				string strValue = "1";
				if (msk_toolbarShow != value)
				{
					if (!value)
					{
						strValue = "0";
					}

					WinRegistry.SetHKCUValue(OptionsKey, "ToolbarShow", strValue);
					msk_toolbarShow = value;
				}
			}
			get { return msk_toolbarShow; }
		}

		public bool ToolbarTextOption
		{
			set
			{
				string strValue = "1";
				if (msk_toolbarText != value)
				{ // store only if different from previous
					if (!value)
					{
						strValue = "0";
					}

					WinRegistry.SetHKCUValue(OptionsKey, "ToolbarText", strValue);
					msk_toolbarText = value;
				}
			}
			get { return msk_toolbarText; }
		}

		/// <summary>
		/// The integer, size and point setters write on every call, even when the value is
		/// unchanged.
		/// </summary>
		public int ShreddingAlgo
		{
			set
			{
				shreddingOption = value;
				WinRegistry.SetHKCUValue(OptionsKey, "ShreddingMethod", Convert.ToString(shreddingOption));
			}
			get { return shreddingOption; }
		}

		public int EncryptionAlgo
		{
			set
			{
				encryptionAlgo = value;

				WinRegistry.SetHKCUValue(OptionsKey, "Encryption", Convert.ToString(value));
			}
			get { return encryptionAlgo; }
		}

		public sbyte CompressionLevel
		{
			set
			{
				string strValue = Convert.ToString(value);
				WinRegistry.SetHKCUValue(OptionsKey, "CompressionLvl", strValue);
				compressionLevel = value;
			}
			get { return compressionLevel; }
		}

		public bool ShredByDefault
		{
			set
			{
				string strValue = "1";
				if (shredByDefault != value)
				{ // store only if different from previous
					if (!value)
					{
						strValue = "0";
					}

					WinRegistry.SetHKCUValue(OptionsKey, "DefaultShred", strValue);
					shredByDefault = value;
				}
			}
			get { return shredByDefault; }
		}

		public Point WindowLocation
		{
			set { WritePoint("WindowLocation", value); windowLocation = value; }
			get { return windowLocation; }
		}

		public int PreferredListview
		{
			set
			{
				WinRegistry.SetHKCUValue(OptionsKey, "FileView", Convert.ToString(value));
				fileListView = value;
			}
			get { return fileListView; }
		}

		#region "Helper functions"

		private void WritePoint(string key, Point point)
		{
			// Stored as "X-Y", for example "800-600"; a negative coordinate gives "-8-600".
			string value = String.Format("{0}-{1}", point.X, point.Y);
			WinRegistry.SetHKCUValue(OptionsKey, key, value);
		}

		private Point ReadPoint(string key)
		{
			Point xy = new Point(0, 0);
			try
			{
				string eValue = WinRegistry.GetHKCUValue(OptionsKey, key);
				// The separator is the first '-' after the first character, which may be a minus sign.
				int separator = eValue.IndexOf('-', 1);
				xy.X = Int32.Parse(eValue.Substring(0, separator));
				xy.Y = Int32.Parse(eValue.Substring(separator + 1));
			}
			catch (Exception)
			{
				// Reached when the value is missing (the null string throws on IndexOf), when no
				// '-' follows the first character (e.g. "abc" gives -1 and Substring(0, -1)
				// throws), or when either part is not an integer.
				xy = Point.Empty;
			}
			return xy;
		}

		/// <summary>
		/// Reads key from registry, if not found return default.
		/// </summary>
		private int GetOptionValue(string key, int defaultOpt)
		{
			int val = defaultOpt;
			string value = WinRegistry.GetHKCUValue(OptionsKey, key);
			if (value != null)
			{
				// Int32.Parse throws on a stored value that is not an integer. Nothing catches it
				// here, so the constructor fails.
				val = Int32.Parse(value);
			}

			return val;
		}

		/// <summary>
		/// Read key and check for disabled option. If found,
		/// return boolean "false", true otherwise
		/// </summary>
		private bool GetTrueOption(string key)
		{
			bool answer = true;
			string value = WinRegistry.GetHKCUValue(OptionsKey, key);
			if (value != null)
			{
				// Only the exact text "0" disables an option. An absent value or any other text,
				// such as "false", leaves it true.
				if (value.Equals("0"))
				{
					answer = false;
				}
			}

			return answer;
		}

		private string LanguageToName(int lanCode)
		{
			// The inverse of the Language setter: 1040 maps back to "it-IT", and every other code
			// maps to "en-US".
			string lanName = "it-IT";
			if (lanCode != 1040)
			{
				lanName = "en-US";
			}
			return lanName;
		}

		#endregion "Helper functions"
	}
}

using System;
using System.Globalization;
using System.Threading;
using System.Diagnostics;

namespace FolderCryptLib
{
	using LiteLock;

	public sealed class Config
	{
		#region Application Configuration Constants

		public const string APPNAME  = "Folder Crypt";
		public const string DEFAULT_EXT = ".crypt";
		public const string APPVERSION = "v.2.1";
		public const string REGISTRYKEY = @"GarreZa Software\" + APPNAME;

		public const short MIN_PASSWORD_LEN = 5;

		public const string URL = "http://www.vendor.example/FolderCrypt/";
		public const string APPURL = "http://www.vendor.example/FolderCrypt/";
		public const string BUY_LINK = "http://www.vendor.example/foldercrypt/download.html";

		#endregion

		// the local clientArea size
		private static System.Drawing.Size clientArea;
	
		private static string lastdir;

		// specify client area's default resolution following App.info policies on GUI resolution
		public static readonly System.Drawing.Size DEFAULT_CLIENT_SIZE 
			= new System.Drawing.Size(345, 330);

		/// <summary>
		/// LiteLock is the software protection utility used in this Application.
		/// </summary>
		public static LiteApplication APP = null;
	
		// avoid Config instances
		private Config()
		{
		}
		
		/// <summary>
		/// Returns the current culture info.
		/// </summary>
		public static CultureInfo CULTURE_INFO
		{
			get 
			{
				return Thread.CurrentThread.CurrentCulture;
			}
		}

		/// <summary>
		/// Returns the app build number to be shown in Info dialog.
		/// </summary>
		public static string Build
		{
			get 
			{
				// Reads the build number from the assembly that called this property, not
				// necessarily this library.
				var assembly = System.Reflection.Assembly.GetCallingAssembly();
				var fvi  = FileVersionInfo.GetVersionInfo(assembly.Location);
				
				return Convert.ToString(fvi.FileBuildPart);
			}
		}

		/// <summary>
		/// Set the GUI language.
		/// </summary>
		/// <param name="reg">RegistryOptions object.</param>
		public static void SetLanguage(RegistryOptions reg)
		{
			string lang = reg.Language;
			// Culture is changed only when the stored language differs from the current UI culture
			// name.
			if (lang != Thread.CurrentThread.CurrentUICulture.Name)
			{
				try 
				{
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang,true);
					Thread.CurrentThread.CurrentCulture = new CultureInfo(lang,true);
				}
				catch (ArgumentException)
				{
					// LANGUAGE NOT SUPPORTED
					Thread.CurrentThread.CurrentUICulture = new CultureInfo("",false);
					Thread.CurrentThread.CurrentCulture = new CultureInfo("",false);
				}
			}
		}
	}
}

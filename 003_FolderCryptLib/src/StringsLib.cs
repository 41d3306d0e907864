/*
 * Exposes localized text from the "FolderCryptLib.Strings" resources embedded in this assembly.
 * Each static property looks up its own name as the resource key on every read. Because
 * ResourceManager.GetString uses the current UI culture at that moment, the text follows whatever
 * culture is set when it is read. A key missing from the resources yields null rather than an
 * exception. Callers mostly concatenate these strings with paths and exception messages to build
 * log lines and error messages.
 */
namespace FolderCryptLib 
{
	using System.Reflection;
	using System.Resources;

	/// <summary>
	/// Helper class to manage resources that contain localized strings.
	/// </summary>
	public sealed class StringsLib
	{
		/// <summary>
		/// Created once, when the type is first used, and shared by all the properties.
		/// </summary>
		static ResourceManager strmgr = new ResourceManager("FolderCryptLib.Strings", Assembly.GetExecutingAssembly());
		
		/// <summary>
		/// No instances are needed because every member is static.
		/// </summary>
		private StringsLib() { }

		/// <summary>
		/// The property name and the resource key must stay identical, since renaming one without
		/// the other makes the getter return null.
		/// </summary>
		public static string S00001 { get { return strmgr.GetString("S00001"); } }
		/// <summary>
		/// Used as a prefix for error log lines, followed by an exception message or a path.
		/// </summary>
		public static string S00002 { get { return strmgr.GetString("S00002"); } }
		public static string S00003 { get { return strmgr.GetString("S00003"); } }
		public static string S00004 { get { return strmgr.GetString("S00004"); } }
		public static string S00005 { get { return strmgr.GetString("S00005"); } }
		public static string S00006 { get { return strmgr.GetString("S00006"); } }
		public static string S00007 { get { return strmgr.GetString("S00007"); } }
		public static string S00008 { get { return strmgr.GetString("S00008"); } }
		public static string S00009 { get { return strmgr.GetString("S00009"); } }
		public static string S00010 { get { return strmgr.GetString("S00010"); } }
		public static string S00011 { get { return strmgr.GetString("S00011"); } }
		public static string S00012 { get { return strmgr.GetString("S00012"); } }
		public static string S00013 { get { return strmgr.GetString("S00013"); } }
		public static string S00014 { get { return strmgr.GetString("S00014"); } }
		public static string S00015 { get { return strmgr.GetString("S00015"); } }
		/// <summary>
		/// DecryptFolder appends the archive path to this text when starting a log.
		/// </summary>
		public static string S00016 { get { return strmgr.GetString("S00016"); } }
		public static string S00017 { get { return strmgr.GetString("S00017"); } }
		public static string S00018 { get { return strmgr.GetString("S00018"); } }
		public static string S00019 { get { return strmgr.GetString("S00019"); } }
		public static string S00020 { get { return strmgr.GetString("S00020"); } }
		/// <summary>
		/// Used as a suffix after a temp archive path when that file is missing.
		/// </summary>
		public static string S00021 { get { return strmgr.GetString("S00021"); } }
		public static string S00022 { get { return strmgr.GetString("S00022"); } }
		public static string S00023 { get { return strmgr.GetString("S00023"); } }
		/// <summary>
		/// Serves both as a suffix after the extracted file name and, on its own, as the error
		/// message when the temp archive is missing.
		/// </summary>
		public static string S00024 { get { return strmgr.GetString("S00024"); } }
		public static string S00025 { get { return strmgr.GetString("S00025"); } }
		public static string S00026 { get { return strmgr.GetString("S00026"); } }
		public static string S00027 { get { return strmgr.GetString("S00027"); } }
		public static string S00028 { get { return strmgr.GetString("S00028"); } }
		public static string S00029 { get { return strmgr.GetString("S00029"); } }
		public static string S00030 { get { return strmgr.GetString("S00030"); } }
		public static string S00031 { get { return strmgr.GetString("S00031"); } }
		public static string S00032 { get { return strmgr.GetString("S00032"); } }
		public static string S00033 { get { return strmgr.GetString("S00033"); } }
		public static string S00034 { get { return strmgr.GetString("S00034"); } }
		public static string S00035 { get { return strmgr.GetString("S00035"); } }
		public static string S00036 { get { return strmgr.GetString("S00036"); } }
		public static string S00037 { get { return strmgr.GetString("S00037"); } }
		public static string S00038 { get { return strmgr.GetString("S00038"); } }
		public static string S00039 { get { return strmgr.GetString("S00039"); } }
		public static string S00040 { get { return strmgr.GetString("S00040"); } }
		public static string S00041 { get { return strmgr.GetString("S00041"); } }
		public static string S00042 { get { return strmgr.GetString("S00042"); } }
		public static string S00043 { get { return strmgr.GetString("S00043"); } }
		public static string S00044 { get { return strmgr.GetString("S00044"); } }
		public static string S00045 { get { return strmgr.GetString("S00045"); } }
		public static string S00046 { get { return strmgr.GetString("S00046"); } }
		public static string S00047 { get { return strmgr.GetString("S00047"); } }
		/// <summary>
		/// Set as the error message when DecryptFolder's decryption step fails.
		/// </summary>
		public static string S00048 { get { return strmgr.GetString("S00048"); } }
		public static string S00049 { get { return strmgr.GetString("S00049"); } }
		public static string S00050 { get { return strmgr.GetString("S00050"); } }
		public static string S00051 { get { return strmgr.GetString("S00051"); } }
		public static string S00052 { get { return strmgr.GetString("S00052"); } }
		public static string S00053 { get { return strmgr.GetString("S00053"); } }
		public static string S00054 { get { return strmgr.GetString("S00054"); } }
		public static string S00055 { get { return strmgr.GetString("S00055"); } }
		/// <summary>
		/// Error message set by both Decrypt overrides when any step of decryption throws.
		/// </summary>
		public static string S00056 { get { return strmgr.GetString("S00056"); } }
		public static string S00057 { get { return strmgr.GetString("S00057"); } }
		public static string S00058 { get { return strmgr.GetString("S00058"); } }
		/// <summary>
		/// Deleter passes this to String.Format with the shred method name as argument {0}, so the
		/// text may hold only that placeholder.
		/// </summary>
		public static string S00059 { get { return strmgr.GetString("S00059"); } }
	}
}

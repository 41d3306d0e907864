using AxsUtils.Win32;
using LLCryptoLib.Crypto;
using LLCryptoLib;
using ICSharpCode.SharpZipLib;

namespace FolderCryptLib
{
	/// <summary>
	/// Factory and helper class to instantiate a CryptFiler instance. You might use
	/// the constructor of factory class instead (like conventional OOP style), but
	/// in my opinion:
	///		<code>CryptFiler c = CryptFilerFactory.CreateFiler()</code>
	/// is a lot cooler and more flexible then 
	///		<code>CryptFiler c = new CryptFilerFactory();</code>
	/// </summary>
	public sealed class CryptFilerFactory : Filer
	{
		// ******** Helper methods

		/// <summary>
		/// Creates the CryptFiler configured by the registry options.
		/// </summary>
		/// <returns></returns>
		private static CryptFiler CreateFromOptions()
		{
			RegistryOptions options = new RegistryOptions();

			// Always returns the metadata filer; the registry option only decides whether the
			// algorithm is written into the metadata, not whether metadata is used.
			return new MetadataCryptFiler(options.AreMetadataEnabled);
		}


		/// <summary>
		/// Method to instantiate a CryptFiler.
		/// </summary>
		public static CryptFiler CreateFiler()
		{
			// A new RegistryOptions is read on every call, so a changed option takes effect for
			// the next filer created.
			return CreateFromOptions();
		}
	}
}

/*
 * Checks Encryptor's file round trip in fresh folders from TestDirs.Create: the ciphertext hides
 * the text, decryption returns it without a byte order mark, and a missing file is handled
 * differently in each direction. The assembly attribute turns off parallel runs across all test
 * classes, so FolderCryptTests, which delete a shared registry key, never overlap another test.
 */
using System.IO;
using System.Text;
using EncServiceProvider;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
	public class EncryptorTests
	{
		[Fact]
		public void EncryptWritesUnreadableFileAndDecryptGivesTextBack()
		{
			string dir = TestDirs.Create();
			string plain = Path.Combine(dir, "plain.txt");
			string encrypted = Path.Combine(dir, "plain.enc");
			File.WriteAllText(plain, "Meet me at the old mill", new UTF8Encoding(true));

			new Encryptor().Encrypt(plain, encrypted);

			Assert.DoesNotContain("old mill", Encoding.ASCII.GetString(File.ReadAllBytes(encrypted)));
			Assert.Equal("Meet me at the old mill", new Encryptor().Decrypt(encrypted));
		}

		[Fact]
		public void TextWithoutByteOrderMarkOrBeyondAsciiComesBackWhole()
		{
			string dir = TestDirs.Create();
			string plain = Path.Combine(dir, "plain.txt");
			string encrypted = Path.Combine(dir, "plain.enc");

			// File.WriteAllText without an encoding writes UTF-8 with no byte order mark, the case
			// the next two lines check.
			File.WriteAllText(plain, "ok");
			new Encryptor().Encrypt(plain, encrypted);
			Assert.Equal("ok", new Encryptor().Decrypt(encrypted));

			File.WriteAllText(plain, "Gr\u00fc\u00dfe aus K\u00f6ln", new UTF8Encoding(true));
			new Encryptor().Encrypt(plain, encrypted);
			Assert.Equal("Gr\u00fc\u00dfe aus K\u00f6ln", new Encryptor().Decrypt(encrypted));
		}

		[Fact]
		public void MissingInputGivesNoOutputAndNull()
		{
			string dir = TestDirs.Create();
			string output = Path.Combine(dir, "out.enc");

			Assert.Throws<FileNotFoundException>(() => new Encryptor().Encrypt(Path.Combine(dir, "missing.txt"), output));

			Assert.False(File.Exists(output));
			// Unlike Encrypt, which throws, Decrypt of a missing file gives null.
			Assert.Null(new Encryptor().Decrypt(Path.Combine(dir, "missing.enc")));
		}
	}
}

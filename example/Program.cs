/*
 * Runs one library job per command line: the first argument picks the job, a guard on the argument
 * count picks the branch, and the remaining arguments pass through as paths, keys, names or a
 * password. Folder jobs go through CryptFiler and print its log and error message; the trial
 * check, registration, proxy dialog and decryption print what the libraries return. The exit code
 * is 0 on success, 1 when a folder job fails or a LiteLockException or IOException escapes, and 2
 * for any other command line, after the usage text.
 */
using System;
using System.IO;
using CheckForUpdates;
using EncServiceProvider;
using FolderCryptLib;
using LiteLock;
using LLCryptoLib.Crypto;

namespace Example
{
	/// <summary>
	/// Shows each library in use: one verb a job, its input from the command line.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Main runs in a single-threaded apartment, the threading model under which the proxy
		/// job's modal dialog is shown.
		/// </summary>
		[STAThread]
		public static int Main(string[] args)
		{
			// Only these two exception types become exit code 1 with their message; any other
			// exception leaves Main unhandled.
			try
			{
				return Run(args);
			}
			catch (LiteLockException e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
			catch (IOException e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}

		private static int Run(string[] args)
		{
			// With no arguments the switch sees an empty string, which no case names, so the usage
			// text is printed.
			switch (args.Length > 0 ? args[0] : "")
			{
				// Each case also checks the argument count, so a known job with too few or too
				// many arguments falls through to the usage branch; "decrypt a b", with 3
				// arguments, prints usage.
				case "encrypt" when args.Length == 3:
					new Encryptor().Encrypt(args[1], args[2]);
					return 0;
				case "decrypt" when args.Length == 2:
					// A null result from Decrypt is printed as "(null)" rather than as an empty
					// line.
					Console.WriteLine(new Encryptor().Decrypt(args[1]) ?? "(null)");
					return 0;
				case "lock-state" when args.Length == 3:
					return LockState(args);
				case "register" when args.Length == 7:
					Lock lk = new Lock(args[1], args[2]);
					Console.WriteLine("RegisterUser: " + lk.RegisterUser(args[3], args[4], args[5], args[6]));
					// The properties are read from the same Lock instance right after
					// RegisterUser, so they show the state after registration.
					Console.WriteLine("IsRegistered: " + lk.IsRegistered + ", FullName: " + (lk.FullName ?? "(null)"));
					return 0;
				case "encrypt-folder" when args.Length == 3 || args.Length == 4:
					// Without a fourth argument the folder is encrypted with AES.
					return EncryptFolder(args[1], args[2], args.Length == 4 ? args[3] : "AES");
				case "decrypt-folder" when args.Length == 4 || args.Length == 5:
					// The destination is made absolute before it reaches the filer; an omitted
					// algorithm stays null, so the one from the archive's stored metadata is kept.
					return DecryptFolder(args[1], args[2], Path.GetFullPath(args[3]), args.Length == 5 ? args[4] : null);
				case "proxy" when args.Length == 3:
					using (SetWebProxyForm form = new SetWebProxyForm(args[1], args[2]))
					{
						Console.WriteLine("Dialog: " + form.ShowDialog());
						Console.WriteLine("ProxyAddress: " + form.ProxyAddress);
						Console.WriteLine("ProxyPort: " + form.ProxyPort);
						Console.WriteLine("ProxyUser: " + form.ProxyUser);
						Console.WriteLine("ProxyPassword: " + form.ProxyPassword);
					}
					return 0;
				default:
					Console.Error.WriteLine("usage: Example.exe encrypt IN OUT | decrypt IN"
						+ " | lock-state KEY SYSVOL | register KEY SYSVOL FIRST LAST EMAIL CODE"
						+ " | encrypt-folder FOLDER PASSWORD [AES|TripleDES] | decrypt-folder ARCHIVE PASSWORD DESTINATION [ALGORITHM]"
						+ " | proxy APPNAME APPKEY");
					return 2;
			}
		}

		/// <summary>
		/// Prints the trial state; records today as the first run when it is one, as a program does.
		/// </summary>
		private static int LockState(string[] args)
		{
			Lock lk = new Lock(args[1], args[2]);
			Console.WriteLine("State: " + lk.State + ", DaysUsed: " + lk.DaysUsed + ", TrialDaysLeft: " + lk.TrialDaysLeft);
			if (lk.State == RegistrationState.FIRST_RUN)
			{
				// The first-run date is saved only after the state is printed, so this run still
				// reports FIRST_RUN.
				lk.SaveFirstRunDate();
			}
			return 0;
		}

		private static int EncryptFolder(string folder, string password, string algorithm)
		{
			// The archive is written beside the folder, not inside it: "C:\docs\" loses its
			// trailing separator and becomes "C:\docs" plus Config.DEFAULT_EXT.
			ArchiveInfo archive = new ArchiveInfo(Path.GetFullPath(folder).TrimEnd('/', '\\') + Config.DEFAULT_EXT, true);
			archive.Password = password;
			archive.Recurse = true;
			archive.Metadata.Algorithm = StreamAlgorithmFactory.Create(algorithm);
			CryptFiler filer = CryptFilerFactory.CreateFiler();
			bool ok = filer.EncryptFolder(archive, Progress);
			return Report(filer, ok, ok ? "Encrypted into " + archive.FullName : null);
		}

		private static int DecryptFolder(string path, string password, string destination, string algorithm)
		{
			CryptFiler filer = CryptFilerFactory.CreateFiler();
			// The archive's settings come from the metadata stored in the file itself; the
			// password is set afterwards.
			ArchiveInfo archive = new ArchiveInfo(Path.GetFullPath(path), filer.GetMetadata(path));
			archive.Password = password;
			if (algorithm != null)
			{
				archive.Metadata.Algorithm = StreamAlgorithmFactory.Create(algorithm);
			}
			// The && skips extraction when DecryptFolder returns null, so extraction runs only
			// after a successful decryption.
			bool ok = filer.DecryptFolder(archive, Progress) != null
				&& filer.ExtractFromSolidArchive(archive, destination, Progress);
			return Report(filer, ok, ok ? "Extracted " + filer.ProcessedFiles + " files into " + destination : null);
		}

		private static int Report(CryptFiler filer, bool ok, string done)
		{
			// The filer's log is printed whether the job worked or not, ahead of the result line.
			foreach (string line in filer.Log)
			{
				Console.WriteLine(line);
			}
			Console.WriteLine(ok ? done : "Failed: " + filer.ErrorMessage);
			return ok ? 0 : 1;
		}

		private static void Progress(int value, string message)
		{
			// Only messages are printed; the step numbers passed as value are dropped.
			if (message != null)
			{
				Console.WriteLine(message);
			}
		}
	}
}

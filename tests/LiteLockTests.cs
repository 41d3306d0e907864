/*
 * Checks the trial lock's registration states against real keys under HKLM. Each test writes the
 * installer values it needs with Install and may store a first-run date through one Lock. It then
 * reads State, DaysUsed and TrialDaysLeft from a new Lock, so the values are checked after a
 * registry round trip. The constructor and Dispose both delete the two key trees, so no test sees
 * another's values; writing to HKLM needs administrator rights.
 */
using System;
using FolderCryptLib;
using LiteLock;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests
{
	/// <summary>
	/// Lock under Config.REGISTRYKEY; each test starts with no installer values and no stored state.
	/// </summary>
	public class LiteLockTests : IDisposable
	{
		/// <summary>
		/// Passed to every Lock here; State stays TAMPERED unless the installer's Sysvol value
		/// equals it.
		/// </summary>
		private const string Sysvol = "C:";
		private const string AppIdKey = @"SOFTWARE\Classes\AppID\{1eb085f3-ccce-478b-8391-8b976e833bec}";
		private const string AppKey = @"SOFTWARE\" + Config.REGISTRYKEY;

		public LiteLockTests()
		{
			// Clears leftovers from an aborted earlier run; false makes a missing key a no-op
			// instead of an exception.
			Dispose();
		}

		public void Dispose()
		{
			Registry.LocalMachine.DeleteSubKeyTree(AppIdKey, false);
			Registry.LocalMachine.DeleteSubKeyTree(AppKey, false);
		}

		/// <summary>Writes the values an installer leaves.</summary>
		private static void Install(string sysvol, string expiryDays)
		{
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(AppIdKey))
				k.SetValue("Sysvol", sysvol);
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(AppKey))
			{
				k.SetValue("RMI", "SLLWM929L203");
				// Only "14" passes the tamper check here, yet the trial the tests see still lasts
				// 30 days.
				k.SetValue("Expiry Days", expiryDays);
			}
		}

		private static Lock NewLock()
		{
			return new Lock(Config.REGISTRYKEY, Sysvol);
		}

		/// <summary>
		/// A negative count puts the date in the future; 40 gives today minus 40 days, passed as
		/// year, month and day.
		/// </summary>
		private static void SaveFirstRunDaysBack(int days)
		{
			DateTime day = DateTime.Today.AddDays(-days);
			NewLock().SaveFirstRunDate(day.Year, day.Month, day.Day);
		}

		[Fact]
		public void TamperedWhileInstallerValuesAreAbsentOrDiffer()
		{
			// No keys at all, a wrong sysvol, or a wrong expiry value is each enough for TAMPERED.
			Assert.Equal(RegistrationState.TAMPERED, NewLock().State);

			Install("D:", "14");
			Assert.Equal(RegistrationState.TAMPERED, NewLock().State);

			Install(Sysvol, "30");
			Assert.Equal(RegistrationState.TAMPERED, NewLock().State);
		}

		[Fact]
		public void FirstRunWhenInstalledWithoutFirstRunDate()
		{
			Install(Sysvol, "14");

			Assert.Equal(RegistrationState.FIRST_RUN, NewLock().State);
		}

		[Fact]
		public void InTrialAfterSaveFirstRunDate()
		{
			Install(Sysvol, "14");
			// The parameterless overload stores today's date.
			NewLock().SaveFirstRunDate();

			Lock lk = NewLock();
			Assert.Equal(RegistrationState.IN_TRIAL, lk.State);
			Assert.Equal(0, lk.DaysUsed);
			Assert.Equal(30, lk.TrialDaysLeft);
		}

		[Fact]
		public void ExpiredWhenFirstRunIsFortyDaysBack()
		{
			Install(Sysvol, "14");
			SaveFirstRunDaysBack(40);

			Assert.Equal(RegistrationState.EXPIRED, NewLock().State);
		}

		[Fact]
		public void TamperingIsCheckedBeforeTheFirstRunDate()
		{
			// No Install call, so the missing installer values win over the stored date: TAMPERED,
			// not EXPIRED.
			SaveFirstRunDaysBack(40);

			Assert.Equal(RegistrationState.TAMPERED, NewLock().State);
		}

		/// <summary>
		/// Day 30 is still in the trial and day 31 is past it; -1, a date tomorrow, also expires,
		/// and DaysUsed reports the signed difference.
		/// </summary>
		[Theory]
		[InlineData(30, RegistrationState.IN_TRIAL)]
		[InlineData(31, RegistrationState.EXPIRED)]
		[InlineData(-1, RegistrationState.EXPIRED)]
		public void ExpiryDayBounds(int daysBack, RegistrationState expected)
		{
			Install(Sysvol, "14");
			SaveFirstRunDaysBack(daysBack);

			Lock lk = NewLock();
			Assert.Equal(expected, lk.State);
			Assert.Equal(daysBack, lk.DaysUsed);
		}

		[Fact]
		public void UnreadableFirstRunDateCountsAsFirstRun()
		{
			Install(Sysvol, "14");
			// The first-run date lives in "Data" under the AppID key; text that does not parse
			// counts as no date.
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(AppIdKey))
				k.SetValue("Data", "not a date");

			Assert.Equal(RegistrationState.FIRST_RUN, NewLock().State);
		}

		[Theory]
		[InlineData("12L45L78L0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF01")]
		[InlineData("too short")]
		public void RegisterUserRefusesCodeThatDoesNotMatch(string code)
		{
			Install(Sysvol, "14");
			SaveFirstRunDaysBack(3);

			Lock lk = NewLock();
			Assert.False(lk.RegisterUser("Ada", "Lovelace", "ada@example.org", code));

			// A fresh Lock confirms the refused code wrote nothing: no name, no RC or FirstName
			// values, trial state unchanged.
			Lock after = NewLock();
			Assert.False(after.IsRegistered);
			Assert.Null(after.FullName);
			Assert.Equal(RegistrationState.IN_TRIAL, after.State);
			using (RegistryKey k = Registry.LocalMachine.OpenSubKey(AppKey))
			{
				Assert.Null(k.GetValue("RC"));
				Assert.Null(k.GetValue("FirstName"));
			}
		}

		[Fact]
		public void UnknownApplicationKeyThrows()
		{
			// Any application key other than the one from Config makes the constructor throw.
			Assert.Throws<LiteLockException>(() => new Lock(@"GarreZa Software\Other", Sysvol));
		}

		[Fact]
		public void LiteApplicationEqualsHashCodeAndToString()
		{
			LiteApplication app = new LiteApplication("Folder Crypt", Config.URL, Config.REGISTRYKEY, Config.BUY_LINK, "C:");
			// Differs only in buy link and sysvol and still compares equal.
			LiteApplication same = new LiteApplication("Folder Crypt", Config.URL, Config.REGISTRYKEY, "other buy link", "D:");
			LiteApplication other = new LiteApplication("Folder Crypt", "http://other.example/", Config.REGISTRYKEY, Config.BUY_LINK, "C:");

			Assert.True(app.Equals(same));
			Assert.False(app.Equals(other));
			Assert.False(app.Equals("Folder Crypt"));
			Assert.False(app.Equals(null));
			// The characters of sysvol "C:" and name "Folder Crypt" added up.
			Assert.Equal(1291, app.GetHashCode());
			// ToString returns the application name.
			Assert.Equal("Folder Crypt", app.ToString());
		}
	}
}

/*
 * Drives the real proxy dialog modally, the way a user would. Show hooks the Shown event, so the
 * callback runs inside the dialog's own message loop while ShowDialog blocks. From there it types
 * into controls, clicks buttons and asserts, and ShowDialog returns once a button closes the form.
 * Settings are stored under HKCU\Software plus this test's appKey, and Dispose removes that tree.
 * The tests cover what OK and Cancel save, which values are kept or defaulted, the address check
 * when leaving the box, and the credentials checkbox.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CheckForUpdates;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests
{
	/// <summary>
	/// The dialog as a program shows it, driven as a user does; each test has its own appKey.
	/// </summary>
	public class ProxyFormTests : IDisposable
	{
		/// <summary>
		/// xUnit creates one instance per test, so each test gets a fresh GUID key and never sees
		/// another test's settings.
		/// </summary>
		private readonly string appKey = @"SecurityTests\Proxy" + Guid.NewGuid().ToString("N");

		public void Dispose()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + appKey, false);
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			// Searches nested controls; Single throws if the name is missing or repeated, so a
			// renamed control fails the test.
			return (T)form.Controls.Find(name, true).Single();
		}

		/// <summary>Shows the dialog, lets drive act on it once it is shown, and returns it closed.</summary>
		private SetWebProxyForm Show(Action<SetWebProxyForm> drive, DialogResult expected)
		{
			SetWebProxyForm form = new SetWebProxyForm("Proxy Test", appKey);
			// If drive never closes the form, ShowDialog never returns and the test hangs.
			form.Shown += (s, e) => drive(form);
			Assert.Equal(expected, form.ShowDialog());
			return form;
		}

		private static void Type(Form form, string address, string port, bool credentials, string user, string password)
		{
			Find<TextBox>(form, "txtAddress").Text = address;
			Find<TextBox>(form, "txtPort").Text = port;
			// Set before the user and password boxes, since this checkbox enables those boxes and
			// clearing it empties them.
			Find<CheckBox>(form, "checkBox1").Checked = credentials;
			Find<TextBox>(form, "txtProxyUser").Text = user;
			Find<TextBox>(form, "txtProxyPassword").Text = password;
		}

		private static void Click(Form form, string button)
		{
			Find<Button>(form, button).PerformClick();
		}

		[Fact]
		public void OkSavesAndTheNextDialogShowsIt()
		{
			SetWebProxyForm saved = Show(f => { Type(f, "http://proxy.test", "8080", true, "alice", "pw1"); Click(f, "btnOk"); }, DialogResult.OK);
			Assert.Equal(new[] { "http://proxy.test", "8080", "alice", "pw1" },
				new[] { saved.ProxyAddress, saved.ProxyPort, saved.ProxyUser, saved.ProxyPassword });

			// A second dialog on the same key loads the saved values, with the box checked and the
			// user field enabled.
			Show(f =>
			{
				Assert.Equal("http://proxy.test", Find<TextBox>(f, "txtAddress").Text);
				Assert.Equal("8080", Find<TextBox>(f, "txtPort").Text);
				Assert.True(Find<CheckBox>(f, "checkBox1").Checked);
				Assert.True(Find<TextBox>(f, "txtProxyUser").Enabled);
				Assert.Equal("alice", Find<TextBox>(f, "txtProxyUser").Text);
				Assert.Equal("pw1", Find<TextBox>(f, "txtProxyPassword").Text);
				Click(f, "btnCancel");
			}, DialogResult.Cancel);
		}

		[Fact]
		public void SaveRulesForPortCredentialsAndCancel()
		{
			Show(f => { Type(f, "http://proxy.test", "", true, "alice", "pw1"); Click(f, "btnCancel"); }, DialogResult.Cancel);
			// Cancel saves nothing, so a reader of the same key finds no proxy URL.
			Assert.Null(new GetProxyAddr("Proxy Test", appKey).PxUrl);

			Show(f => { Type(f, "http://proxy.test", "", true, "alice", "pw1"); Click(f, "btnOk"); }, DialogResult.OK);
			// Blank user and password with the box checked keep the saved alice/pw1, while the new
			// port 3128 replaces the old one.
			SetWebProxyForm kept = Show(f => { Type(f, "http://proxy.test", "3128", true, "", ""); Click(f, "btnOk"); }, DialogResult.OK);
			Assert.Equal(new[] { "3128", "alice", "pw1" }, new[] { kept.ProxyPort, kept.ProxyUser, kept.ProxyPassword });

			// An empty port saves as "80", and unchecking credentials clears both saved values;
			// the next dialog shows the box unchecked.
			SetWebProxyForm cleared = Show(f => { Type(f, "http://proxy.test", "", false, "", ""); Click(f, "btnOk"); }, DialogResult.OK);
			Assert.Equal("80", cleared.ProxyPort);
			Assert.Null(cleared.ProxyUser ?? cleared.ProxyPassword);
			Show(f => { Assert.False(Find<CheckBox>(f, "checkBox1").Checked); Click(f, "btnCancel"); }, DialogResult.Cancel);

			// After PxUrl is set to empty, the next dialog still shows port 80.
			new GetProxyAddr("Proxy Test", appKey).PxUrl = "";
			Show(f => { Assert.Equal("80", Find<TextBox>(f, "txtPort").Text); Click(f, "btnCancel"); }, DialogResult.Cancel);
		}

		[Fact]
		public void AddressWithoutHttpIsRefusedWhenTheBoxIsLeft()
		{
			Form errorBox = null;
			// The error box is modal and would block the test. This timer ticks in that box's
			// message loop, finds the first open form that is not the dialog, and closes it.
			Timer closer = new Timer { Interval = 200 };
			closer.Tick += (s, e) =>
			{
				errorBox = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is SetWebProxyForm));
				if (errorBox != null)
				{
					closer.Stop();
					errorBox.Close();
				}
			};
			Show(f =>
			{
				TextBox address = Find<TextBox>(f, "txtAddress");
				address.Focus();
				address.Text = "proxy.test";
				closer.Start();
				// Leaving the address box with text that lacks http shows the error box, and focus
				// stays in the address box.
				Find<TextBox>(f, "txtPort").Focus();
				Assert.NotNull(errorBox);
				Assert.Same(address, f.ActiveControl);

				errorBox = null;
				closer.Start();
				Button cancel = Find<Button>(f, "btnCancel");
				// Moving to Cancel skips the check: no error box appears, and Cancel becomes the
				// active control.
				cancel.Focus();
				closer.Stop();
				Assert.Null(errorBox);
				Assert.Same(cancel, f.ActiveControl);
				Click(f, "btnCancel");
			}, DialogResult.Cancel);
		}

		[Fact]
		public void CredentialsCheckboxEnablesAndClearsTheBoxes()
		{
			Show(f =>
			{
				CheckBox credentials = Find<CheckBox>(f, "checkBox1");
				TextBox user = Find<TextBox>(f, "txtProxyUser");
				TextBox password = Find<TextBox>(f, "txtProxyPassword");
				// Both boxes start disabled while credentials are unchecked.
				Assert.False(user.Enabled || password.Enabled);

				credentials.Checked = true;
				Assert.True(user.Enabled && password.Enabled);
				user.Text = "bob";
				password.Text = "pw2";

				// Unchecking disables both boxes and empties what was typed.
				credentials.Checked = false;
				Assert.False(user.Enabled || password.Enabled);
				Assert.Equal("", user.Text + password.Text);
				Click(f, "btnCancel");
			}, DialogResult.Cancel);
		}
	}
}

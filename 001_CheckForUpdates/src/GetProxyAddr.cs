using System;
using Microsoft.Win32;

namespace CheckForUpdates
{
	/// <summary>
	/// The web proxy settings of one application, kept per user under HKCU\Software\(appKey).
	/// Each setter stores its value at once; each getter reads it back, null where nothing is stored.
	/// </summary>
	public class GetProxyAddr
	{
		private string keyPath;

		public GetProxyAddr(String appName, String appKey)
		{
			keyPath = "Software\\" + appKey;
		}

		public String PxUrl
		{
			get { return ReadValue("ProxyUrl"); }
			set { WriteValue("ProxyUrl", value); }
		}

		public String PxPort
		{
			get { return ReadValue("ProxyPort"); }
			set { WriteValue("ProxyPort", value); }
		}

		public String PxName
		{
			get { return ReadValue("ProxyUser"); }
			set { WriteValue("ProxyUser", value); }
		}

		public String PxPassword
		{
			get { return ReadValue("ProxyPassword"); }
			set { WriteValue("ProxyPassword", value); }
		}

		private string ReadValue(string name)
		{
			using(RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
			{
				return key == null ? null : key.GetValue(name) as string;
			}
		}

		private void WriteValue(string name, string value)
		{
			using(RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
			{
				key.SetValue(name, value);
			}
		}
	}
}

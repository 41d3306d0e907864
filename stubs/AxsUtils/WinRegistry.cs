// Stand-in for AxsUtils.Win32.WinRegistry (the AxsUtils library can't be had): string values
// under the SOFTWARE key of HKLM or HKCU, through Microsoft.Win32.Registry.
using Microsoft.Win32;

namespace AxsUtils.Win32
{
	public sealed class WinRegistry
	{
		private WinRegistry() { }

		public static string GetHKLMValue(string key, string name)
		{
			return GetValue(Registry.LocalMachine, key, name);
		}

		public static void SetHKLMValue(string key, string name, string value)
		{
			SetValue(Registry.LocalMachine, key, name, value);
		}

		public static string GetHKCUValue(string key, string name)
		{
			return GetValue(Registry.CurrentUser, key, name);
		}

		public static void SetHKCUValue(string key, string name, string value)
		{
			SetValue(Registry.CurrentUser, key, name, value);
		}

		private static string GetValue(RegistryKey hive, string key, string name)
		{
			using (RegistryKey k = hive.OpenSubKey("SOFTWARE\\" + key))
			{
				return k == null ? null : k.GetValue(name) as string;
			}
		}

		private static void SetValue(RegistryKey hive, string key, string name, string value)
		{
			using (RegistryKey k = hive.CreateSubKey("SOFTWARE\\" + key))
			{
				k.SetValue(name, value);
			}
		}
	}
}

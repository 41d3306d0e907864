using System;
using System.IO;

namespace Security.Tests
{
	internal static class TestDirs
	{
		/// <summary>A new empty folder under the system temp folder.</summary>
		public static string Create()
		{
			string dir = Path.Combine(Path.GetTempPath(), "security-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}

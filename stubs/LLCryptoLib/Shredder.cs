// Stand-in for LLCryptoLib.Shred (the LLCryptoLib library can't be had): overwrites a file's
// bytes pass by pass before deleting it, and removes an empty folder under a random name.
using System.IO;
using System.Text;

namespace LLCryptoLib.Shred
{
	public enum AvailableShred
	{
		NoShred,
		Zeros,
		ThreePasses
	}

	public interface IShredMethod
	{
		AvailableShred ID { get; }
		string Name { get; }
	}

	public sealed class ShredMethods
	{
		private static readonly ShredMethod[] Methods =
		{
			new ShredMethod(AvailableShred.NoShred, "No shredding"),
			new ShredMethod(AvailableShred.Zeros, "Zeros, 1 pass", 0),
			new ShredMethod(AvailableShred.ThreePasses, "Zeros, ones and random data, 3 passes", 0, 0xFF, ShredMethod.RandomPass),
		};

		private ShredMethods() { }

		public static IShredMethod Get(AvailableShred method)
		{
			return Methods[(int)method];
		}
	}

	internal sealed class ShredMethod : IShredMethod
	{
		internal const int RandomPass = -1;
		private readonly AvailableShred id;
		private readonly string name;

		/// <summary>The byte written on each pass, or RandomPass.</summary>
		internal readonly int[] Passes;

		internal ShredMethod(AvailableShred id, string name, params int[] passes)
		{
			this.id = id;
			this.name = name;
			Passes = passes;
		}

		public AvailableShred ID { get { return id; } }

		public string Name { get { return name; } }
	}

	public sealed class Shredder
	{
		private readonly System.Random random;

		public Shredder(System.Random random)
		{
			this.random = random;
		}

		public void WipeFile(FileInfo file, IShredMethod method, bool delete)
		{
			long length = file.Length;
			byte[] buffer = new byte[4096];
			using (FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Write))
			{
				foreach (int pass in ((ShredMethod)method).Passes)
				{
					fs.Position = 0;
					for (long done = 0; done < length; done += buffer.Length)
					{
						if (pass == ShredMethod.RandomPass)
							random.NextBytes(buffer);
						else
							for (int i = 0; i < buffer.Length; i++)
								buffer[i] = (byte)pass;
						fs.Write(buffer, 0, (int)System.Math.Min(buffer.Length, length - done));
					}
					fs.Flush(true);
				}
			}
			if (delete)
				file.Delete();
		}

		/// <summary>Renames the empty folder to a random name, deletes it and returns that name.</summary>
		public string WipeEmptyDir(DirectoryInfo dir)
		{
			if (dir.GetFileSystemInfos().Length > 0)
				throw new IOException("The folder is not empty: " + dir.FullName);
			StringBuilder name = new StringBuilder();
			for (int i = 0; i < 12; i++)
			{
				name.Append((char)('a' + random.Next(26)));
			}
			string renamed = Path.Combine(dir.Parent.FullName, name.ToString());
			dir.MoveTo(renamed);
			Directory.Delete(renamed);
			return name.ToString();
		}
	}
}

// Stand-in for AxsUtils.MetaBinary (the AxsUtils library can't be had): a text appended to a
// file, followed by its length and a marker, so that it can be read back or taken off again.
using System;
using System.IO;
using System.Text;

namespace AxsUtils
{
	public sealed class MetaBinary
	{
		private static readonly byte[] Marker = Encoding.ASCII.GetBytes("AXSMETA1");
		private const int TrailerLength = 12;
		private readonly string path;

		public MetaBinary(string path)
		{
			this.path = path;
		}

		public void AddMetaBinary(string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			using (FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write))
			{
				fs.Write(data, 0, data.Length);
				fs.Write(BitConverter.GetBytes(data.Length), 0, 4);
				fs.Write(Marker, 0, Marker.Length);
			}
		}

		/// <summary>The appended text, null when the file has none.</summary>
		public string Metadata
		{
			get
			{
				using (FileStream fs = File.OpenRead(path))
				{
					long start = MetadataStart(fs);
					if (start < 0)
						return null;
					byte[] data = new byte[fs.Length - TrailerLength - start];
					fs.Position = start;
					fs.Read(data, 0, data.Length);
					return Encoding.UTF8.GetString(data);
				}
			}
		}

		/// <summary>Writes the file without its metadata to dir/(file name).ext.</summary>
		public string RestoreOriginal(string dir, string ext)
		{
			string target = Path.Combine(dir, Path.GetFileName(path) + "." + ext);
			using (FileStream fs = File.OpenRead(path))
			using (FileStream outStream = File.Create(target))
			{
				long start = MetadataStart(fs);
				long left = start < 0 ? fs.Length : start;
				fs.Position = 0;
				byte[] buffer = new byte[81920];
				int read;
				while (left > 0 && (read = fs.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
				{
					outStream.Write(buffer, 0, read);
					left -= read;
				}
			}
			return target;
		}

		private static long MetadataStart(FileStream fs)
		{
			if (fs.Length < TrailerLength)
				return -1;
			byte[] trailer = new byte[TrailerLength];
			fs.Position = fs.Length - TrailerLength;
			fs.Read(trailer, 0, TrailerLength);
			for (int i = 0; i < Marker.Length; i++)
			{
				if (trailer[4 + i] != Marker[i])
					return -1;
			}
			long start = fs.Length - TrailerLength - BitConverter.ToInt32(trailer, 0);
			return start < 0 ? -1 : start;
		}
	}
}

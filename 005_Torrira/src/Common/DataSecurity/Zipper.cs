/*
 * Compresses and decompresses byte arrays in the GZip format, entirely in memory.
 */
using System.IO;
using System.IO.Compression;

namespace Torrira.Common.DataSecurity
{
	/// <summary>
	///  Zipper.
	/// </summary>
	public class Zipper
	{
		/// <summary>
		/// Compressed content
		/// </summary>
		public static byte[] Compress(byte[] _contents)
		{
			MemoryStream stream = new MemoryStream(_contents);
			MemoryStream result = new MemoryStream();
			GZipStream compress = new GZipStream(result, CompressionMode.Compress);
			compress.Write(_contents, 0, _contents.Length);
			// Closing the GZip stream flushes the remaining data and the footer, so reading result
			// before this point would give an incomplete archive.
			compress.Close();

			return result.ToArray();
		}


		/// <summary>
		/// Decompress content
		/// </summary>
		public static byte[] Decompress(byte[] _contents)
		{
			MemoryStream result = new MemoryStream();
			GZipStream decompress = new GZipStream(new MemoryStream(_contents), CompressionMode.Decompress);
			int byteRead = decompress.ReadByte();
			while (byteRead != -1)
			{
				result.WriteByte((byte)byteRead);
				byteRead = decompress.ReadByte();
			}

			// Trimming Capacity to Length makes GetBuffer return exactly the decompressed bytes
			// instead of the larger internal buffer.
			result.Capacity = (int)result.Length;
			return result.GetBuffer();
		}
	}
}

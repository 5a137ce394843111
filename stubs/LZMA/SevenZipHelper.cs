// Stand-in for the LZMA SDK's SevenZipHelper: hands on to SharpCompress's LZMA coder. The bytes
// are in the LZMA-alone layout: 5 bytes of coder properties, the 8-byte uncompressed length,
// then the compressed data.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public static class SevenZipHelper
	{
		public static byte[] Compress(byte[] inputBytes)
		{
			var data = new MemoryStream();
			byte[] properties;
			using (var encoder = new LzmaStream(LzmaEncoderProperties.Default, false, data))
			{
				encoder.Write(inputBytes, 0, inputBytes.Length);
				properties = encoder.Properties;
			}
			var output = new MemoryStream();
			output.Write(properties, 0, properties.Length);
			output.Write(BitConverter.GetBytes((long)inputBytes.Length), 0, 8);
			byte[] compressed = data.ToArray();
			output.Write(compressed, 0, compressed.Length);
			return output.ToArray();
		}

		public static byte[] Decompress(byte[] inputBytes)
		{
			byte[] properties = new byte[5];
			Array.Copy(inputBytes, properties, 5);
			long length = BitConverter.ToInt64(inputBytes, 5);
			var input = new MemoryStream(inputBytes, 13, inputBytes.Length - 13);
			var output = new byte[length];
			using (var decoder = new LzmaStream(properties, input, inputBytes.Length - 13, length))
			{
				int read = 0;
				while (read < length)
				{
					int n = decoder.Read(output, read, (int)(length - read));
					if (n <= 0) throw new InvalidDataException("LZMA data ends early.");
					read += n;
				}
			}
			return output;
		}
	}
}

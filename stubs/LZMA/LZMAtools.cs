// Stand-in for the LZMA plugin's LZMAtools: decodes LZMA-alone data (5 property bytes, the
// 8-byte little-endian unpacked size, then the stream) with the SharpCompress package's decoder.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

public static class LZMAtools
{
	public static byte[] DecompressLZMAByteArrayToByteArray(byte[] data)
	{
		byte[] properties = new byte[5];
		Array.Copy(data, properties, 5);
		long size = BitConverter.ToInt64(data, 5);
		using (MemoryStream input = new MemoryStream(data, 13, data.Length - 13))
		using (Stream lzma = LzmaStream.Create(properties, input, data.Length - 13, size, false))
		using (MemoryStream output = new MemoryStream())
		{
			lzma.CopyTo(output);
			return output.ToArray();
		}
	}
}

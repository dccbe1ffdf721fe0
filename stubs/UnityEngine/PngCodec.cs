// Stand-in for the engine's image import behind Texture2D.LoadImage/EncodeToPNG: a small PNG reader and writer.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	/// <summary>Reads non-interlaced PNGs of every colour type at 1-16 bits; writes 8-bit RGBA. Pixels are top row first.</summary>
	internal static class PngCodec
	{
		private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		private static uint[] crcTable;

		public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels, out string error)
		{
			width = height = 0;
			pixels = null;
			if (data == null || data.Length < 8)
			{
				error = "no image data.";
				return false;
			}
			// Only the PNG signature is accepted, so JPG data fails here with an error, whereas
			// Unity's LoadImage reads both PNG and JPG.
			for (int i = 0; i < 8; i++)
			{
				if (data[i] != Signature[i])
				{
					error = "not a PNG image.";
					return false;
				}
			}
			int bitDepth = 0, colorType = 0, interlace = 0;
			byte[] palette = null;
			byte[] paletteAlpha = null;
			int[] transparentKey = null;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			bool seenHeader = false;
			while (pos + 8 <= data.Length)
			{
				int length = ReadInt(data, pos);
				string type = Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (length < 0 || body + length > data.Length)
				{
					error = "truncated PNG chunk " + type + ".";
					return false;
				}
				switch (type)
				{
					case "IHDR":
						width = ReadInt(data, body);
						height = ReadInt(data, body + 4);
						bitDepth = data[body + 8];
						colorType = data[body + 9];
						interlace = data[body + 12];
						seenHeader = true;
						break;
					case "PLTE":
						palette = new byte[length];
						Array.Copy(data, body, palette, 0, length);
						break;
					case "tRNS":
						if (colorType == 3)
						{
							paletteAlpha = new byte[length];
							Array.Copy(data, body, paletteAlpha, 0, length);
						}
						else if (colorType == 0 && length >= 2)
							transparentKey = new[] { (data[body] << 8) | data[body + 1] };
						else if (colorType == 2 && length >= 6)
							transparentKey = new[] { (data[body] << 8) | data[body + 1], (data[body + 2] << 8) | data[body + 3], (data[body + 4] << 8) | data[body + 5] };
						break;
					case "IDAT":
						idat.Write(data, body, length);
						break;
				}
				pos = body + length + 4;
				if (type == "IEND")
					break;
			}
			if (!seenHeader || width <= 0 || height <= 0)
			{
				error = "PNG has no valid header.";
				return false;
			}
			if (interlace != 0)
			{
				error = "interlaced PNGs are not supported.";
				return false;
			}
			int channels;
			switch (colorType)
			{
				case 0: channels = 1; break;
				case 2: channels = 3; break;
				case 3: channels = 1; break;
				case 4: channels = 2; break;
				case 6: channels = 4; break;
				default:
					error = "unknown PNG colour type " + colorType + ".";
					return false;
			}
			if (colorType == 3 && palette == null)
			{
				error = "palette PNG without palette.";
				return false;
			}
			int bitsPerPixel = channels * bitDepth;
			int stride = (width * bitsPerPixel + 7) / 8;
			int bpp = Math.Max(1, bitsPerPixel / 8);
			byte[] raw = Inflate(idat.ToArray(), (stride + 1) * height);
			if (raw == null || raw.Length < (stride + 1) * height)
			{
				error = "PNG image data is incomplete.";
				return false;
			}
			byte[] prev = new byte[stride];
			byte[] line = new byte[stride];
			pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
			{
				int rowStart = y * (stride + 1);
				int filter = raw[rowStart];
				for (int i = 0; i < stride; i++)
				{
					int x = raw[rowStart + 1 + i];
					int a = i >= bpp ? line[i - bpp] : 0;
					int b = prev[i];
					int c = i >= bpp ? prev[i - bpp] : 0;
					switch (filter)
					{
						case 0: break;
						case 1: x += a; break;
						case 2: x += b; break;
						case 3: x += (a + b) >> 1; break;
						case 4: x += Paeth(a, b, c); break;
						default:
							error = "bad PNG filter " + filter + ".";
							return false;
					}
					line[i] = (byte)x;
				}
				for (int px = 0; px < width; px++)
					pixels[y * width + px] = ReadPixel(line, px, colorType, bitDepth, channels, palette, paletteAlpha, transparentKey);
				byte[] tmp = prev;
				prev = line;
				line = tmp;
			}
			error = null;
			return true;
		}

		private static Color32 ReadPixel(byte[] line, int px, int colorType, int bitDepth, int channels, byte[] palette, byte[] paletteAlpha, int[] key)
		{
			int[] samples = new int[channels];
			for (int ch = 0; ch < channels; ch++)
				samples[ch] = Sample(line, px * channels + ch, bitDepth);
			if (colorType == 3)
			{
				int index = samples[0];
				if (index * 3 + 2 >= palette.Length)
					return new Color32(0, 0, 0, 255);
				byte alpha = paletteAlpha != null && index < paletteAlpha.Length ? paletteAlpha[index] : (byte)255;
				return new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alpha);
			}
			int max = (1 << bitDepth) - 1;
			Func<int, byte> to8 = s => (byte)(s * 255 / max);
			switch (colorType)
			{
				case 0:
				{
					byte g = to8(samples[0]);
					byte a = key != null && samples[0] == key[0] ? (byte)0 : (byte)255;
					return new Color32(g, g, g, a);
				}
				case 2:
				{
					byte a = key != null && samples[0] == key[0] && samples[1] == key[1] && samples[2] == key[2] ? (byte)0 : (byte)255;
					return new Color32(to8(samples[0]), to8(samples[1]), to8(samples[2]), a);
				}
				case 4:
				{
					byte g = to8(samples[0]);
					return new Color32(g, g, g, to8(samples[1]));
				}
				default:
					return new Color32(to8(samples[0]), to8(samples[1]), to8(samples[2]), to8(samples[3]));
			}
		}

		private static int Sample(byte[] line, int index, int bitDepth)
		{
			switch (bitDepth)
			{
				case 8:
					return line[index];
				case 16:
					return (line[index * 2] << 8) | line[index * 2 + 1];
				default:
				{
					int bit = index * bitDepth;
					int shift = 8 - bitDepth - (bit & 7);
					return (line[bit >> 3] >> shift) & ((1 << bitDepth) - 1);
				}
			}
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc)
				return a;
			return pb <= pc ? b : c;
		}

		private static byte[] Inflate(byte[] zlib, int expected)
		{
			if (zlib.Length < 2)
				return null;
			// Skip the two-byte zlib header; DeflateStream reads the raw deflate data after it.
			using (MemoryStream input = new MemoryStream(zlib, 2, zlib.Length - 2))
			using (DeflateStream deflate = new DeflateStream(input, CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream(expected))
			{
				try
				{
					deflate.CopyTo(output);
				}
				catch (InvalidDataException)
				{
					return null;
				}
				return output.ToArray();
			}
		}

		public static byte[] Encode(int width, int height, Color32[] pixels)
		{
			byte[] raw = new byte[(width * 4 + 1) * height];
			int o = 0;
			for (int y = 0; y < height; y++)
			{
				raw[o++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw[o++] = c.r;
					raw[o++] = c.g;
					raw[o++] = c.b;
					raw[o++] = c.a;
				}
			}
			MemoryStream z = new MemoryStream();
			z.WriteByte(0x78);
			z.WriteByte(0x9C);
			using (DeflateStream deflate = new DeflateStream(z, CompressionMode.Compress, true))
				deflate.Write(raw, 0, raw.Length);
			WriteInt(z, (int)Adler32(raw));

			MemoryStream png = new MemoryStream();
			png.Write(Signature, 0, Signature.Length);
			byte[] header = new byte[13];
			PutInt(header, 0, width);
			PutInt(header, 4, height);
			// Every call writes bit depth 8 and colour type 6 (RGBA), so the file always carries
			// an alpha channel, whereas Unity leaves alpha out when encoding an RGB24 texture.
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteChunk(Stream s, string type, byte[] body)
		{
			WriteInt(s, body.Length);
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			s.Write(typeBytes, 0, 4);
			s.Write(body, 0, body.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, typeBytes), body) ^ 0xFFFFFFFFu;
			WriteInt(s, (int)crc);
		}

		/// <summary>Carries a CRC-32 (as PNG chunks and the animator's name hashes use it) over the bytes.</summary>
		internal static uint Crc(uint crc, byte[] bytes)
		{
			if (crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				crcTable = table;
			}
			foreach (byte b in bytes)
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc;
		}

		private static uint Adler32(byte[] bytes)
		{
			uint a = 1, b = 0;
			foreach (byte x in bytes)
			{
				a = (a + x) % 65521;
				b = (b + a) % 65521;
			}
			return (b << 16) | a;
		}

		private static int ReadInt(byte[] d, int p) => (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3];

		private static void PutInt(byte[] d, int p, int v)
		{
			d[p] = (byte)(v >> 24);
			d[p + 1] = (byte)(v >> 16);
			d[p + 2] = (byte)(v >> 8);
			d[p + 3] = (byte)v;
		}

		private static void WriteInt(Stream s, int v)
		{
			byte[] b = new byte[4];
			PutInt(b, 0, v);
			s.Write(b, 0, 4);
		}
	}
}

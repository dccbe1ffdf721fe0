// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and their enums: pixels are held in memory and read back; PNG is really decoded and encoded.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		R16 = 9,
		BGRA32 = 14,
		R8 = 63
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2,
		MirrorOnce = 3
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Default = 7,
		ARGBFloat = 11
	}

	public enum RenderTextureReadWrite
	{
		Default = 0,
		Linear = 1,
		sRGB = 2
	}

	public class Texture : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

		/// <summary>Pixels row by row from the bottom row up, as the engine stores them.</summary>
		internal Color[] pixels = new Color[0];

		internal void Resize(int newWidth, int newHeight)
		{
			width = newWidth;
			height = newHeight;
			pixels = new Color[Math.Max(0, newWidth) * Math.Max(0, newHeight)];
		}
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }
		public bool linear { get; }
		public int mipmapCount { get; }

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
			: this(width, height, textureFormat, mipChain, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			format = textureFormat;
			this.linear = linear;
			mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
			Resize(width, height);
		}

		private int Wrap(int coordinate, int size)
		{
			switch (wrapMode)
			{
				case TextureWrapMode.Clamp:
					return Mathf.Clamp(coordinate, 0, size - 1);
				case TextureWrapMode.Mirror:
				{
					int period = size * 2;
					int c = ((coordinate % period) + period) % period;
					return c < size ? c : period - 1 - c;
				}
				case TextureWrapMode.MirrorOnce:
				{
					int c = coordinate < 0 ? -coordinate - 1 : coordinate;
					return Mathf.Clamp(c, 0, size - 1);
				}
				default:
					return ((coordinate % size) + size) % size;
			}
		}

		/// <summary>The pixel at x, y (y from the bottom); outside coordinates follow wrapMode.</summary>
		public Color GetPixel(int x, int y)
		{
			if (width <= 0 || height <= 0)
				return Color.clear;
			return pixels[Wrap(y, height) * width + Wrap(x, width)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height)
				return;
			pixels[y * width + x] = Quantize(color);
		}

		/// <summary>Filtered colour at normalized coordinates, texel centres at (i + 0.5) / size, wrapping per wrapMode.</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			if (width <= 0 || height <= 0)
				return Color.clear;
			float x = u * width - 0.5f;
			float y = v * height - 0.5f;
			int x0 = (int)Math.Floor(x);
			int y0 = (int)Math.Floor(y);
			float fx = x - x0;
			float fy = y - y0;
			Color bottom = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.LerpUnclamped(bottom, top, fy);
		}

		/// <summary>Uploads to the graphics card in the engine; here the pixels are already where they are read from.</summary>
		public void Apply()
		{
		}

		/// <summary>Byte formats keep 8 bits a channel: a colour set is read back as the format would store it.</summary>
		private Color Quantize(Color c)
		{
			switch (format)
			{
				case TextureFormat.RGBA32:
				case TextureFormat.ARGB32:
				case TextureFormat.BGRA32:
				case TextureFormat.RGB24:
				case TextureFormat.Alpha8:
				case TextureFormat.R8:
					Color q = (Color32)c;
					if (format == TextureFormat.RGB24 || format == TextureFormat.R8)
						q.a = 1f;
					if (format == TextureFormat.R8)
						q.g = q.b = 0f;
					if (format == TextureFormat.Alpha8)
						q.r = q.g = q.b = 1f;
					return q;
				default:
					return c;
			}
		}

		/// <summary>Fills the texture from raw bytes laid out in its format (byte formats only).</summary>
		public void LoadRawTextureData<T>(NativeArray<T> data) where T : struct
		{
			T[] items = data.ToArray();
			int itemSize = Marshal.SizeOf(typeof(T));
			byte[] bytes = new byte[items.Length * itemSize];
			GCHandle handle = GCHandle.Alloc(items, GCHandleType.Pinned);
			try
			{
				Marshal.Copy(handle.AddrOfPinnedObject(), bytes, 0, bytes.Length);
			}
			finally
			{
				handle.Free();
			}
			LoadRawTextureData(bytes);
		}

		public void LoadRawTextureData(byte[] data)
		{
			int stride;
			switch (format)
			{
				case TextureFormat.RGBA32:
				case TextureFormat.ARGB32:
				case TextureFormat.BGRA32:
					stride = 4;
					break;
				case TextureFormat.RGB24:
					stride = 3;
					break;
				case TextureFormat.Alpha8:
				case TextureFormat.R8:
					stride = 1;
					break;
				default:
					throw new NotSupportedException("LoadRawTextureData: texture format " + format + " is not a byte format.");
			}
			if (data.Length < pixels.Length * stride)
				throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
			for (int i = 0; i < pixels.Length; i++)
			{
				int o = i * stride;
				Color32 c;
				switch (format)
				{
					case TextureFormat.RGBA32: c = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
					case TextureFormat.ARGB32: c = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
					case TextureFormat.BGRA32: c = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
					case TextureFormat.RGB24: c = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
					case TextureFormat.Alpha8: c = new Color32(255, 255, 255, data[o]); break;
					default: c = new Color32(data[o], 0, 0, 255); break;
				}
				pixels[i] = c;
			}
		}

		/// <summary>Replaces size and pixels with a decoded PNG image (format ARGB32, as in the engine); false, texture unchanged, for data it can't read.</summary>
		public bool LoadImage(byte[] data)
		{
			if (!PngCodec.TryDecode(data, out int w, out int h, out Color32[] topDownPixels, out string error))
			{
				if (data != null && data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8)
					Debug.LogWarning("Texture2D.LoadImage: JPEG images can't be read here; use PNG.");
				return false;
			}
			Resize(w, h);
			format = TextureFormat.ARGB32;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					pixels[y * w + x] = topDownPixels[(h - 1 - y) * w + x];
			return true;
		}

		public byte[] EncodeToPNG()
		{
			Color32[] topDown = new Color32[pixels.Length];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					topDown[(height - 1 - y) * width + x] = pixels[y * width + x];
			return PngCodec.Encode(width, height, topDown);
		}

		/// <summary>Copies a block of the active render texture (whose pixels are what was cleared into it) into this texture.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x;
					int sy = (int)source.y + y;
					Color c = rt != null && sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height ? rt.pixels[sy * rt.width + sx] : Color.black;
					SetPixel(destX + x, destY + y, c);
				}
			}
		}
	}

	public class RenderTexture : Texture
	{
		private static readonly List<RenderTexture> pool = new List<RenderTexture>();

		/// <summary>The render texture that drawing and ReadPixels use; null is the screen.</summary>
		public static RenderTexture active { get; set; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			Resize(width, height);
			this.depth = depth;
			this.format = format;
		}

		/// <summary>A render texture of this description, reused from released ones where one fits.</summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
		{
			for (int i = 0; i < pool.Count; i++)
			{
				RenderTexture rt = pool[i];
				if (rt && rt.width == width && rt.height == height && rt.depth == depthBuffer && rt.format == format && rt.antiAliasing == antiAliasing)
				{
					pool.RemoveAt(i);
					return rt;
				}
			}
			return new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing };
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp && !pool.Contains(temp))
				pool.Add(temp);
		}

		internal void Fill(Color color)
		{
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = color;
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): Texture2D (RGBA bytes, row 0 at the bottom, PNG/JPEG via Stb), Sprite, Font.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		static readonly float[] unit = new float[256];
		[NonSerialized] internal byte[] px;
		[NonSerialized] int w, h;

		static Texture2D()
		{
			for (int i = 0; i < 256; i++) unit[i] = i / 255f;
			// Fast PNG settings (the defaults try every row filter and take ~45 ms for 500x500; this ~10 ms).
			StbImageWrite.stbi_write_png_compression_level = 1;
			StbImageWrite.stbi_write_force_png_filter = 1;
		}

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
			px = new byte[w * h * 4];
		}

		public int width => w;
		public int height => h;

		public Color GetPixel(int x, int y)
		{
			if ((uint)x >= (uint)w) x = x < 0 ? 0 : w - 1;
			if ((uint)y >= (uint)h) y = y < 0 ? 0 : h - 1;
			int i = (y * w + x) << 2;
			return new Color(unit[px[i]], unit[px[i + 1]], unit[px[i + 2]], unit[px[i + 3]]);
		}

		public void SetPixel(int x, int y, Color c)
		{
			if ((uint)x >= (uint)w) x = x < 0 ? 0 : w - 1;
			if ((uint)y >= (uint)h) y = y < 0 ? 0 : h - 1;
			int i = (y * w + x) << 2;
			px[i] = Byte(c.r);
			px[i + 1] = Byte(c.g);
			px[i + 2] = Byte(c.b);
			px[i + 3] = Byte(c.a);
		}

		static byte Byte(float v) => v > 0f ? v < 1f ? (byte)(v * 255f + 0.5f) : (byte)255 : (byte)0;

		public void Apply() { }

		// Decodes PNG or JPEG bytes; the rows are flipped so that row 0 is the bottom one.
		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (img == null || img.Data == null) return false;
			w = img.Width;
			h = img.Height;
			px = Flip(img.Data, w, h);
			return true;
		}

		public byte[] EncodeToPNG()
		{
			using var s = new MemoryStream();
			new ImageWriter().WritePng(Flip(px, w, h), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s);
			return s.ToArray();
		}

		static byte[] Flip(byte[] src, int w, int h)
		{
			var dst = new byte[w * h * 4];
			int row = w * 4;
			for (int y = 0; y < h; y++) Buffer.BlockCopy(src, y * row, dst, (h - 1 - y) * row, row);
			return dst;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Bounds bounds { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
			var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0);
			return new Sprite { texture = texture, bounds = new Bounds(center, size) };
		}
	}

	public class Font : Object { }
}

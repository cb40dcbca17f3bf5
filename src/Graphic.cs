using UnityEngine;
using System.IO;

/// <summary>
/// Image helpers for the pictures: loading, resizing, cropping and the greys of unfilled boxes.
/// </summary>
public static class Graphic {

	public static Texture2D LoadTexture(string path) {
		Texture2D texture = new Texture2D(2, 2);
		texture.LoadImage(File.ReadAllBytes(path));
		return texture;
	}

	// The whole texture, centred pivot, 100 pixels a unit.
	public static Sprite TextureToSprite(Texture2D texture) {
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
	}

	public static Texture2D ResizeTexture(Texture2D source, int size) {
		return Resize(source, 0, 0, source.width, source.height, size, size);
	}

	// Cuts the largest centred part of the target's aspect, then resizes it.
	public static Texture2D ResizeCropTexture(Texture2D source, int width, int height) {
		int w = source.width, h = source.height;
		if (w * height > h * width)
			w = h * width / height;
		else
			h = w * height / width;
		return Resize(source, (source.width - w) / 2, (source.height - h) / 2, w, h, width, height);
	}

	// Nearest sampling, so pixel pictures keep their exact palette colours.
	static Texture2D Resize(Texture2D source, int x, int y, int w, int h, int width, int height) {
		Texture2D result = new Texture2D(width, height);
		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				result.SetPixel(i, j, source.GetPixel(x + (int)((i + 0.5f) * w / width), y + (int)((j + 0.5f) * h / height)));
			}
		}
		result.Apply();
		return result;
	}

	public static Texture2D GrayScaleTexture(Texture2D source) {
		Texture2D result = new Texture2D(source.width, source.height);
		for (int i = 0; i < source.width; i++) {
			for (int j = 0; j < source.height; j++) {
				result.SetPixel(i, j, ToGrayScale(source.GetPixel(i, j)));
			}
		}
		result.Apply();
		return result;
	}

	// The luminance grey of the working image.
	public static Color ToGrayScale(Color color) {
		float gray = 0.299f * color.r + 0.587f * color.g + 0.114f * color.b;
		return new Color(gray, gray, gray, color.a);
	}

	// A light grey (0.75 to 1), so the black letter reads on every colour.
	public static Color ToGray(Color color) {
		float gray = 0.75f + 0.25f * ToGrayScale(color).r;
		return new Color(gray, gray, gray, color.a);
	}

	public static float ColorDifference2(Color a, Color b) {
		return (a.r - b.r) * (a.r - b.r) + (a.g - b.g) * (a.g - b.g) + (a.b - b.b) * (a.b - b.b);
	}
}

/*
 * Converts between positions and pixel coordinates of a square image imageSize units wide, centred
 * on imagePosition, with imagePixels pixels per side.
 */
using UnityEngine;

public static class Maths {
	public static Vector2Int WorldToImagePixel (Vector2 screenPosition, Vector2 imagePosition, float imageSize, int imagePixels) {
		Vector2Int result = Vector2Int.zero;
		// With a size of 10, a centre at (0,0) and 100 pixels, the point (-5,-5) maps to pixel
		// (0,0) and (0,0) maps to (50,50).
		result.x = Mathf.FloorToInt(((screenPosition.x + imageSize/2) - imagePosition.x) / imageSize * imagePixels);
		result.y = Mathf.FloorToInt(((screenPosition.y + imageSize/2) - imagePosition.y) / imageSize * imagePixels);
		return result;
	}
	public static Vector2 ImageToWorldPoint (int pixelX, int pixelY, Vector2 imagePosition, float imageSize, int imagePixels) {
		Vector2 result = Vector2.zero;
		// The 0.5 offset returns the centre of a pixel; with the same numbers, pixel 0 maps to
		// -4.95.
		result.x = (((pixelX + 0.5f) / imagePixels) * imageSize) - (imageSize / 2) + imagePosition.x;
		result.y = (((pixelY + 0.5f) / imagePixels) * imageSize) - (imageSize / 2) + imagePosition.y;
		return result;
	}
}

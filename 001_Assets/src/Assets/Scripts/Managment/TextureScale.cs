using UnityEngine;

// Resizes a texture's pixels in place with bilinear filtering (after the Unify wiki script).
public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		int width = tex.width;
		int height = tex.height;
		Color[] source = tex.GetPixels();
		Color[] result = new Color[newWidth * newHeight];
		float ratioX = (newWidth > 1) ? (width - 1f) / (newWidth - 1f) : 0f;
		float ratioY = (newHeight > 1) ? (height - 1f) / (newHeight - 1f) : 0f;
		for (int y = 0; y < newHeight; y++)
		{
			float fy = y * ratioY;
			int y0 = Mathf.Min((int)fy, height - 1);
			int y1 = Mathf.Min(y0 + 1, height - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float fx = x * ratioX;
				int x0 = Mathf.Min((int)fx, width - 1);
				int x1 = Mathf.Min(x0 + 1, width - 1);
				Color bottom = Color.LerpUnclamped(source[y0 * width + x0], source[y0 * width + x1], fx - x0);
				Color top = Color.LerpUnclamped(source[y1 * width + x0], source[y1 * width + x1], fx - x0);
				result[y * newWidth + x] = Color.LerpUnclamped(bottom, top, fy - y0);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(result);
		tex.Apply();
	}
}

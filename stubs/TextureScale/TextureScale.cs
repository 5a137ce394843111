// Stand-in for the TextureScale script (a common Unity helper that resizes a Texture2D in
// place): resizes the texture's pixels for real, by nearest point or bilinear sampling.
using UnityEngine;

public static class TextureScale
{
	public static void Point(Texture2D texture, int newWidth, int newHeight) => Scale(texture, newWidth, newHeight, false);

	public static void Bilinear(Texture2D texture, int newWidth, int newHeight) => Scale(texture, newWidth, newHeight, true);

	private static void Scale(Texture2D texture, int newWidth, int newHeight, bool bilinear)
	{
		Color[] source = texture.GetPixels();
		int width = texture.width, height = texture.height;
		var scaled = new Color[newWidth * newHeight];
		float ratioX = (float)width / newWidth, ratioY = (float)height / newHeight;
		for (int y = 0; y < newHeight; y++)
			for (int x = 0; x < newWidth; x++)
			{
				if (!bilinear)
				{
					scaled[y * newWidth + x] = source[Mathf.Min((int)(y * ratioY), height - 1) * width + Mathf.Min((int)(x * ratioX), width - 1)];
					continue;
				}
				float fx = Mathf.Max(0f, (x + 0.5f) * ratioX - 0.5f), fy = Mathf.Max(0f, (y + 0.5f) * ratioY - 0.5f);
				int x0 = Mathf.Min((int)fx, width - 1), y0 = Mathf.Min((int)fy, height - 1);
				int x1 = Mathf.Min(x0 + 1, width - 1), y1 = Mathf.Min(y0 + 1, height - 1);
				float tx = fx - x0, ty = fy - y0;
				Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], tx);
				Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], tx);
				scaled[y * newWidth + x] = Color.Lerp(bottom, top, ty);
			}
		texture.Resize(newWidth, newHeight);
		texture.SetPixels(scaled);
		texture.Apply();
	}
}

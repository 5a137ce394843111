using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Extensions
{
	public static class Texture2DExtensions
	{
		/// <summary>
		/// Recolours the texture in 11 horizontal bands, one per frame, keeping each pixel's alpha.
		/// Pure black pixels are left unchanged, which keeps outlines.
		/// </summary>
		public static IEnumerator FloodFillOverTime(this Texture2D texture, SpriteRenderer spriteRenderer, Color newColor)
		{
			Color[] pixels = texture.GetPixels();
			int width = texture.width;
			int height = texture.height;

			// Example: height 105 gives bands of 10 rows, and band edges are painted twice. The
			// last band runs to the top row, so a height that is no multiple of 10, or below 10,
			// is painted whole.
			int heightBatchSize = height/10;

			int bandTop = 0;

			for (int batch = 0; batch <= 10; batch++)
			{
				bandTop += heightBatchSize;

				for (int h = bandTop - heightBatchSize; (h <= bandTop || batch == 10) && h < height; h++)
				{
					for (int w = 0; w < width; w++)
					{
						if (pixels[w + (h*width)] == Color.black)
						{
							continue;
						}

						newColor.a = pixels[w + (h*width)].a;
						pixels[w + (h*width)] = newColor;
					}
				}

				// One sprite over the texture, made on the first frame, shows each applied change.
				// The texture must be readable.
				texture.SetPixels(pixels);
				texture.Apply();
				if (batch == 0)
					spriteRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
						new Vector2(0.5f, 0.5f));

				yield return null;
			}
		}
	}
}

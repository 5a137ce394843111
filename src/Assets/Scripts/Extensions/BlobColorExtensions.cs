/*
 * Maps BlobColor values to display colours and models paint mixing. GetColor and GetDriedColor
 * return fixed opaque colours, with white as fallback. GetCompositColors splits a secondary colour
 * into its primaries. In MixWith, water and white are neutral, two different primaries make their
 * secondary, and any other distinct pair makes brown.
 */
using Assets.Scripts.Enums;
using UnityEngine;

namespace Assets.Scripts.Extensions
{
	public static class BlobColorExtensions
	{
		/// <summary>
		/// A muted shade for each colour, that its paint dries to. Water and any other unlisted
		/// colour give white.
		/// </summary>
		public static Color32 GetDriedColor(this BlobColor blobColor)
		{
			switch (blobColor)
			{
				case BlobColor.Red:
					return new Color32(223, 122, 107, 255);
				
				case BlobColor.Blue:
					return new Color32(100, 169, 214, 255);

				case BlobColor.Yellow:
					return new Color32(225, 196, 70, 255);
				
				case BlobColor.Purple:
					return new Color32(172, 127, 190, 255);
				
				case BlobColor.Green:
					return new Color32(107, 209, 151, 255);
				
				case BlobColor.Orange:
					return new Color32(218, 150, 72, 255);
				
				case BlobColor.Brown:
					return new Color32(158, 124, 84, 255);
				
				case BlobColor.Ninja:
					return new Color32(88, 100, 112, 255);
				
				default:
					return new Color32(255, 255, 255, 255);

			}
		}
		
		/// <summary>
		/// Full-strength display colour. Unlike GetDriedColor, Water has its own entry here; any
		/// unlisted colour returns white.
		/// </summary>
		public static Color32 GetColor(this BlobColor blobColor)
		{
			switch (blobColor)
			{
				case BlobColor.Red:
					return new Color32(233, 75, 53, 255);
				
				case BlobColor.Blue:
					return new Color32(44, 151, 222, 255);

				case BlobColor.Yellow:
					return new Color32(242, 197, 0, 255);
				
				case BlobColor.Purple:
					return new Color32(156, 86, 184, 255);
				
				case BlobColor.Green:
					return new Color32(54, 214, 123,255);
				
				case BlobColor.Orange:
					return new Color32(232, 126, 4, 255);
				
				case BlobColor.Brown:
					return new Color32(154, 93, 22, 255);
				
				case BlobColor.Water:
					return new Color32(219, 237, 249, 255);
				
				case BlobColor.Ninja:
					return new Color32(43, 62, 81, 255);
				
				default:
					return new Color32(255, 255, 255, 255);

			}
		}

		/// <summary>
		/// Always returns two entries. Purple, orange and green give their primaries in a fixed
		/// order, and any other colour, including a primary, appears twice.
		/// </summary>
		public static BlobColor[] GetCompositColors(this BlobColor blobColour)
		{
			BlobColor[] colors = new BlobColor[2];

			if (blobColour == BlobColor.Purple)
			{
				colors[0] = BlobColor.Red;
				colors[1] = BlobColor.Blue;
			}
			else if (blobColour == BlobColor.Orange)
			{
				colors[0] = BlobColor.Red;
				colors[1] = BlobColor.Yellow;
			}
			else if (blobColour == BlobColor.Green)
			{
				colors[0] = BlobColor.Blue;
				colors[1] = BlobColor.Yellow;
			}
			else
			{
				colors[0] = blobColour;
				colors[1] = blobColour;
			}

			return colors;
		}

		public static BlobColor MixWith(this BlobColor first, BlobColor second)
		{
			// Equal inputs return themselves, so water with water stays water and brown with brown
			// stays brown.
			if (first == second)
			{
				return first;
			}

			// Water and white act as neutral. Example: Water mixed with Red gives Red, and Water
			// mixed with White gives White.
			if (first == BlobColor.Water || first == BlobColor.White)
			{
				return second;
			}
			
			if (second == BlobColor.Water || second == BlobColor.White)
			{
				return first;
			}
			
			
			
			// Each pair of primaries is checked in both orders, so mixing is symmetric.
			if ((first == BlobColor.Red && second == BlobColor.Blue) ||
					(first == BlobColor.Blue && second == BlobColor.Red))
			{
				return BlobColor.Purple;
			}

			if ((first == BlobColor.Red && second == BlobColor.Yellow) ||
			    (first == BlobColor.Yellow && second == BlobColor.Red))
			{
				return BlobColor.Orange;
			}

			if ((first == BlobColor.Blue && second == BlobColor.Yellow) ||
			    (first == BlobColor.Yellow && second == BlobColor.Blue))
			{
				return BlobColor.Green;
			}
			
			// Any remaining distinct pair gives brown, for example Red with Green, Purple with
			// Orange, or Ninja with Blue.
			return BlobColor.Brown;
		}
	}
}

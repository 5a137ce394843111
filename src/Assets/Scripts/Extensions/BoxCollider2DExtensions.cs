/*
 * GetRelativeBounds returns the box's bottom-left and top-right corners, after the transform's
 * rotation and scale, measured from the transform's position. With rotation these are rotated
 * corners, not an axis-aligned minimum and maximum.
 */
using UnityEngine;

namespace Assets.Scripts.Extensions
{
	public static class BoxCollider2DExtensions
	{
		public static Vector2[] GetRelativeBounds(this BoxCollider2D box)
		{
			Vector2 bottomLeft =
				-box.transform.position + box.transform.TransformPoint(
					box.Offset() + new Vector2(-box.size.x / 2f, -box.size.y / 2f));
			Vector2 topRight =
				-box.transform.position + box.transform.TransformPoint(box.Offset() +
				                                               new Vector2(box.size.x / 2f, box.size.y / 2f));

			return new[] { bottomLeft, topRight };
		}

		public static Vector2 Offset(this BoxCollider2D box)
		{
			return box.offset;
		}
	}
}

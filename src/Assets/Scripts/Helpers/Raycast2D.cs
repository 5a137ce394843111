/*
 * Static wrappers over Physics2D.Raycast, RaycastAll and CircleCast, each taking a layer mask.
 * Each shorter overload calls its longer twin. The longer overload hands origin, direction,
 * distance, radius where present and mask to Physics2D and returns its result unchanged.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers
{
	public static class Raycast2D
	{
		/// <summary>
		/// When nothing is struck, the returned hit has a null collider instead of throwing, so
		/// callers test the hit.
		/// </summary>
		public static RaycastHit2D Cast (Vector2 origin, Vector2 direction, float distance, int mask)
		{
			return Cast (origin, direction, distance, mask, Color.red, 1f);
		}

		public static RaycastHit2D Cast (Vector2 origin, Vector2 direction, float distance, int mask, Color debugColor, float duration)
		{
			return Physics2D.Raycast (origin, direction, distance, mask);
		}

		/// <summary>
		/// Returns every hit along the ray, and an empty array when nothing is hit.
		/// </summary>
		public static RaycastHit2D[] CastAll (Vector2 origin, Vector2 direction, float distance, int mask)
		{
			return CastAll (origin, direction, distance, mask, Color.red);
		}

		public static RaycastHit2D[] CastAll (Vector2 origin, Vector2 direction, float distance, int mask, Color debugColor)
		{
			return Physics2D.RaycastAll (origin, direction, distance, mask);
		}

		public static RaycastHit2D CircleCast (Vector2 origin, float radius, Vector2 direction, float distance,
			int mask)
		{
			return CircleCast (origin, radius, direction, distance, mask, Color.red, 1f);
		}

		public static RaycastHit2D CircleCast (Vector2 origin, float radius, Vector2 direction, float distance, int mask,
			Color debugColor, float duration)
		{
			return Physics2D.CircleCast (origin, radius, direction, distance, mask);
		}
	}
}

/*
 * Coroutine that turns off physics contacts between two colliders, waits the given time in scaled
 * seconds, then turns them back on. It has effect only when run through StartCoroutine.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Extensions
{
	public static class Collider2DExtensions
	{
        public static IEnumerator IgnoreCollisionsFor(this Collider2D me, Collider2D other, float time)
        {
            Physics2D.IgnoreCollision(me, other, true);
            yield return new WaitForSeconds(time);
            Physics2D.IgnoreCollision(me, other, false);
        }
	}
}

/*
 * Orders Collider2D objects by the x position of their transforms, lowest first, for non-generic
 * sorts that take an IComparer; y is ignored and equal x counts as equal.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Components
{
	public class WallComparer : IComparer
	{
		int IComparer.Compare(object a, object b)
		{
			Vector2 atransform = ((Collider2D)a).transform.position;
			Vector2 btransform = ((Collider2D)b).transform.position;

			if (atransform.x > btransform.x)
			{
				return 1;
			}
			else if (atransform.x < btransform.x)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
	}
}

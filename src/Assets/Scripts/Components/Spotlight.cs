/*
 * Stretches a sprite from a fixed origin to a target point and shows it. The first call moves the
 * object to origin and records the sprite's world height, and each call scales the sprite's y by
 * distance over that height.
 */
using UnityEngine;

namespace Assets.Scripts.Components
{
	public class Spotlight : MonoBehaviour
	{
		public SpriteRenderer spotlightImage;
		public Vector2 origin;

		private bool _isReady;

		private float _height;

		public Vector2 ShineAt(Vector2 endPos)
		{
			if (!_isReady)
			{
				Init();
			}

			// Example: distance 6 and recorded height 2 give y scale 3, so the sprite spans the
			// whole gap.
			float scaleAmount = Vector2.Distance(origin, endPos)/_height;

			this.transform.localScale = new Vector3(1, scaleAmount, 1);
			this.transform.up = origin - endPos;
			spotlightImage.enabled = true;
			
			return this.transform.up;
		}

		public void Hide()
		{
			spotlightImage.enabled = false;
		}

		void Init()
		{
			_isReady = true;

			this.transform.position = origin;
			_height = spotlightImage.bounds.size.y;
		}
	}
}

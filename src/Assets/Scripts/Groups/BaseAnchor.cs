/*
 * A level anchor component that caches its renderers on first use and shows either an end sprite
 * or a regular sprite. ExecuteInEditMode makes it also run in the editor. canFallOff and
 * isEndOfLine are tagged for LevelCreator saving.
 */
using UnityEngine;

using Assets.Scripts.Managers;

namespace Assets.Scripts.Groups
{
	[ExecuteInEditMode]
	public class BaseAnchor : MonoBehaviour 
	{
		public int		Index;
		public bool		IsHandle;

		[LevelCreator.SaveLC]
		public bool		canFallOff;
		[LevelCreator.SaveLC]
		public bool		isEndOfLine;

		public Sprite	regularGraphic;
		public Sprite	endGraphic;

		Renderer		_renderer;
		SpriteRenderer	_sRenderer;

		public bool		HasSawAttached;

		public Renderer AnchorRenderer
		{
			get
			{
				if(!_renderer)
					_renderer = GetComponent<Renderer>();

				return _renderer;
			}
			set{_renderer = value;}
		}
		public SpriteRenderer SpriteAnchorRenderer
		{
			get
			{
				if(!_sRenderer)
					_sRenderer = GetComponent<SpriteRenderer>();
				
				return _sRenderer;
			}
		}

		public Vector3 Position { get { return transform.position;} }

		public void ShowSprite(bool show)
		{
			AnchorRenderer.enabled = show;
		}

		/// <summary>
		/// Call this function after any value changes to the associated bool values or graphics.
		/// </summary>
		public void UpdateGraphic ()
		{
			// Nothing changes unless the sprite renderer and both sprites are present. The end
			// sprite is shown only when the anchor is at the end of the line and cannot fall off.
			if (SpriteAnchorRenderer != null && endGraphic != null && regularGraphic != null)
				SpriteAnchorRenderer.sprite = isEndOfLine && !canFallOff ? endGraphic : regularGraphic;
		}
	}
}

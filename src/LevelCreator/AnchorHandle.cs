/*
 * Editor drag handle for a group anchor. It needs `Init` before any drag, since that call sets the
 * anchor, group and camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LevelCreator
{
	public class AnchorHandle : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		Transform _anchor;
		GroupCreator _group;
		Camera _cam;

		Vector3 _pos;

		public void Init(Transform anchor, GroupCreator group)
		{
			_anchor = anchor;
			_group = group;
			_cam = Camera.main;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
		
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Each axis of the pointer's world point is snapped on its own. The anchor's z is
			// kept, and the group is rebuilt after every move.
			_pos = _cam.ScreenToWorldPoint(eventData.position);
			_pos.x = LevelCreatorManager.Instance.GetSnappedValue(_pos.x);
			_pos.y = LevelCreatorManager.Instance.GetSnappedValue(_pos.y);
			_anchor.transform.position = new Vector3(_pos.x, _pos.y, _anchor.transform.position.z);
			_group.UpdateGroup();
		}

		public void OnEndDrag(PointerEventData eventData)
		{
		
		}
	}
}

/*
 * Forwards each pointer click on this object to passTo by calling its OnPointerClick method
 * through SendMessage.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace LevelCreator
{

	public class EventPassthrough : MonoBehaviour, IPointerClickHandler
	{
		public MonoBehaviour passTo;
		
		public void OnPointerClick(PointerEventData eventData)
		{
			passTo.SendMessage("OnPointerClick", eventData);
		}
	}
}

/*
 * A ScrollRect that passes drags on only after a begin-drag it has seen. ClearInput ends the
 * current drag with a synthetic event, so later OnDrag calls are dropped until a new drag begins.
 */
namespace Assets.Scripts.UI
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class ScrollRectOI : ScrollRect
    {
        private bool _canDrag;

        public void ClearInput()
        {
            _canDrag = false;

            var ev = new PointerEventData(EventSystem.current);
            // ScrollRect acts on a drag end only for the left button, so the synthetic event uses
            // it.
            ev.button = PointerEventData.InputButton.Left;

            OnEndDrag(ev);
        }

        public override void OnBeginDrag(PointerEventData ev)
        {
            _canDrag = true;
            base.OnBeginDrag(ev);
        }

        public override void OnDrag(PointerEventData ev)
        {
            if (_canDrag)
            {
                base.OnDrag(ev);
            }
        }

        public override void OnEndDrag(PointerEventData ev)
        {
            _canDrag = false;
            base.OnEndDrag(ev);
        }
    }
}

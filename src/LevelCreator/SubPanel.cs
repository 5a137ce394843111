/*
 * Slides a UI panel between hidden and shown anchored positions with coroutines on unscaled time,
 * so it keeps moving while the game is paused. Show activates the object, refreshes an attached
 * selection group if there is one, sizes the panel to a tracked RectTransform's height plus an
 * offset, and starts the slide. Hide starts the reverse slide or an instant jump. A shared
 * _lerping flag makes each new slide wait for the current one to finish. After a show, the panel
 * keeps tracking that height; after a finished hide, the object is deactivated.
 */
using System.Collections;
using UnityEngine;

namespace LevelCreator
{

    public class SubPanel : MonoBehaviour
    {

        public string panelName;

        public RectTransform lerpTransform;
        public RectTransform sizeTransform;
        public float sizeOffset;

        public Vector2 subPanelHidden;
        public Vector2 subPanelShown;

        /// <summary>
        /// _lerping marks a slide in progress. _shown is the requested state, which Show and Hide
        /// set at once rather than when the slide ends.
        /// </summary>
        bool _lerping;
        bool _shown = false;
        Vector2 _size;

        public void Show(bool bounce)
        {
            if (_shown)
                return;
            gameObject.SetActive(true);
			if (gameObject.GetComponent<SelectionGroupManager>())
				gameObject.GetComponent<SelectionGroupManager>().UpdateSelection();
            _shown = true;
            if (sizeTransform)
            {
                // Only the height follows sizeTransform; the copied width is kept.
                _size = lerpTransform.sizeDelta;
                _size.y = sizeTransform.sizeDelta.y + sizeOffset;
                lerpTransform.sizeDelta = _size;
            }
                
            StartCoroutine(LerpSubPanel(true, bounce));
        }

        public void Hide(bool isInstant = false)
        {
            if (!_shown) return;
            _shown = false;
                // Unity cannot start a coroutine on an inactive object, so hiding an inactive
                // panel only clears _shown.
                if (gameObject.activeInHierarchy)
                    StartCoroutine(LerpSubPanel(false, false, isInstant));
            
        }

        IEnumerator LerpSubPanel(bool show, bool bounce = false, bool instant = false)
        {
            while (_lerping)
            {
                //Waiting for the other panel to close
                yield return null;
            }

            _lerping = true;

            float amt = 0;

            Vector2 startPosition = !show ? subPanelShown : subPanelHidden;
            Vector2 targetPosition = show ? subPanelShown : subPanelHidden;

            if (instant)
            {

                if (sizeTransform)
                {
                    _size.y = sizeTransform.sizeDelta.y + sizeOffset;
                    lerpTransform.sizeDelta = _size;
                }
                lerpTransform.anchoredPosition = targetPosition;
            }
            else
            {

                while (amt < 1)
                {
                    if (sizeTransform)
                    {
                        _size.y = sizeTransform.sizeDelta.y + sizeOffset;
                        lerpTransform.sizeDelta = _size;
                    }
                    // At 5 per second the slide takes about 0.2 s; at 60 fps amt grows by about
                    // 0.083 a frame and passes 1 after 12 frames. Lerp clamps, so the last step
                    // lands exactly on the target.
                    amt += 5 * Time.unscaledDeltaTime;
                    lerpTransform.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, amt);
                    yield return null;
                }
                if (bounce)
                {
                    yield return StartCoroutine(Shimmy());
                }
            }

            _lerping = false;

            // Deactivating here also stops any coroutine running on this object, so a panel shown
            // again while it slid away stays active for that show.
            if (!show && !_shown)
                gameObject.SetActive(false);
            else
                StartCoroutine(UpdateShownPanel());
        }

        IEnumerator Shimmy()
        {
            // Three 0.15 s phases stretch the height to 101%, squash it to 99%, then return it to
            // normal, about 0.45 s in all. Only y changes.
            float time = 0.15f;
            float amt = 0;
            Vector3 outVar = new Vector3(1f, 1.01f, 1f);
            Vector3 inVar = new Vector3(1f, .99f, 1f);
            Vector3 norm = new Vector3(1f, 1f, 1f);

            while (amt < time)
            {
                amt += Time.unscaledDeltaTime;
                lerpTransform.localScale = Vector3.Slerp(norm, outVar, amt / time);
                yield return null;
            }

            amt = 0;

            while (amt < time)
            {
                amt += Time.unscaledDeltaTime;
                lerpTransform.localScale = Vector3.Slerp(outVar, inVar, amt / time);
                yield return null;
            }

            amt = 0;

            while (amt < time)
            {
                amt += Time.unscaledDeltaTime;
                lerpTransform.localScale = Vector3.Slerp(inVar, norm, amt / time);
                yield return null;
            }
        }

        IEnumerator UpdateShownPanel()
        {
            // The loop ends once the panel is hidden, and it never runs without sizeTransform.
            // MoveTowards moves at most 5 units per second, so it corrects small drift rather than
            // sliding the panel.
            while (_shown && sizeTransform)
            {
                _size.y = sizeTransform.sizeDelta.y + sizeOffset;
                lerpTransform.sizeDelta = _size;
                lerpTransform.anchoredPosition = Vector2.MoveTowards(lerpTransform.anchoredPosition, subPanelShown, 5 * Time.unscaledDeltaTime);
                yield return null;
            }
        }
    }

}

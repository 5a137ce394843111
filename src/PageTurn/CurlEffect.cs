/*
 * Animates a page-curl poster in the UI. ShowPoster and HidePoster slide the Back rect between
 * startPos and finishedPos over about one unscaled second and fade the main menu as they go. Each
 * frame the coroutines store Back's world position in _backPos. While isEnabled is true,
 * LateUpdate reads that value and turns Back, Mask and GradOutter to match, so the curl moves only
 * while a coroutine is running.
 */
using System.Collections;

using Assets.Scripts.Managers;
using UnityEngine;

namespace PageTurn
{
    public class CurlEffect : MonoBehaviour
    {
        [Tooltip("Set to true after all references have been added")]
        public bool isEnabled = false;
        public Transform Back;
        public Transform Mask;
        public Transform GradOutter;
        public RectTransform relativeTo;

        public Vector2 startPos = new Vector2(3182, 3182);
        public Vector2 finishedPos = Vector2.zero;
        public Vector2 hiddenPos = new Vector2(1f, 4086);

        private float _theta, _deg;
        public Vector3 _backPos;
        private Vector2 _maskPos;
        public Vector3 _Pos = Vector3.zero;
        private RectTransform _backRect;
        private RectTransform _thisRect;

        /// <summary>
        /// Looks up Back's RectTransform on first access and caches it, so Back must be assigned
        /// before anything uses it.
        /// </summary>
        private RectTransform _Back
        {
            get
            {
                if (!_backRect)
                    _backRect = Back.GetComponent<RectTransform>();
                return _backRect;
            }
        }

        private RectTransform _Rect
        {
            get
            {
                if (!_thisRect)
                    _thisRect = GetComponent<RectTransform>();
                return _thisRect;
            }
        }

        void Start()
        {
            Reset();
            // Half the gap between 1536 and relativeTo's width, in world scale: a width of 1024 at
            // scale 1 gives 256, so _Pos.x becomes -256.
            float width = 1536f * relativeTo.lossyScale.x / 2.0f - (relativeTo.sizeDelta.x * relativeTo.lossyScale.x / 2.0f);
            _Pos.x = -width;
        }

        void Reset()
        {
            _Back.anchoredPosition = startPos;
        }

        void LateUpdate()
        {
            if (isEnabled)
            {
                transform.position = _Pos;
                transform.eulerAngles = Vector3.zero;

                _theta = Mathf.Atan2(_backPos.y, _backPos.x) * Mathf.Rad2Deg;
                // Curls only when _backPos lies strictly inside the first quadrant: a theta of 60
                // gives a _deg of -60, turns Mask by -30 and turns GradOutter to 60.
                if (_theta > 0 && _theta < 90)
                {
                    _deg = -(90 - _theta) * 2;
                    _Back.eulerAngles = new Vector3(0, 0, _deg);

                    _maskPos = (transform.position + _backPos) * 0.5f;
                    Mask.position = _maskPos;
                    Mask.eulerAngles = new Vector3(0, 0, _deg * 0.5f);

                    transform.position = _Pos;
                    transform.eulerAngles = Vector3.zero;

                    GradOutter.position = _maskPos;
                    GradOutter.eulerAngles = new Vector3(0, 0, _deg * 0.5f + 90);
                }
            }
        }

        public IEnumerator ShowPoster()
        {
            StopCoroutine(HidePoster());
            Reset();
            isEnabled = true;
            float amt = 0;
            // Uses the integer overload, so the offset is a whole number from -500 to 499.
            float randAmount = Random.Range(-500, 500);

            yield return null;
            yield return null;

            while (amt < 1f)
            {
                // Unscaled time keeps the slide moving even when Time.timeScale is zero.
                amt += 1f *  Time.unscaledDeltaTime;
                amt = Mathf.Clamp(amt, 0, 1);

                Manager.MainMenu.SetFade(0.5f * amt);

                Vector3 tmpPos = Vector3.Lerp(startPos, finishedPos, amt);
                // amt % 1 rises with amt and falls to zero once amt reaches 1, so the poster lands
                // exactly on finishedPos; at amt 0.5 an offset of 200 adds 100.
                tmpPos.y += randAmount* (amt%1);
                _Back.anchoredPosition = tmpPos;
                // Records the world position before the _Pos shift, and LateUpdate takes its angle
                // from this unshifted value.
                _backPos = _Back.position;
                _Back.position = _backPos + this._Pos;
                yield return null;
            }
            isEnabled = false;
        }

        public IEnumerator HidePoster()
        {
            StopCoroutine(ShowPoster());
            float amt = 0;
            isEnabled = true;

            yield return null;

            while (amt < 1f)
            {
                amt += 1f *  Time.unscaledDeltaTime;
                amt = Mathf.Clamp(amt, 0, 1);

                // Fades from 0.5 back down to 0, the reverse of ShowPoster.
                Manager.MainMenu.SetFade(0.5f * (1f - amt));
                _Back.anchoredPosition = Vector3.Lerp(finishedPos, startPos, amt);
                _backPos = _Back.position;
                _Back.position = _backPos + this._Pos;
                yield return null;
            }
            isEnabled = false;
        }
    }
}

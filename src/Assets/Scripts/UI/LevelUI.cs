/*
 * Drives the in-level HUD: the powerup product buttons, the star display and the level message.
 * Each product button carries a one-based arg string that picks both the LevelManager product to
 * use and the consumable name whose owned count it shows. Button clicks are subscribed in Start
 * and unsubscribed in OnDestroy. Messages show either text or a tap or drag hint image, with
 * optional fading of the text.
 */
using Assets.Scripts.GameData;
using Assets.Scripts.Managers;
using Assets.Scripts.UI.Widgets;
using LevelCreator;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class LevelUI : MonoBehaviour
    {
        public Transform[] stars;

        public RectTransform timerFill;
        public RectTransform timerFillBackground;

        public bool scoreActive;

        public GraphicButton[] btnProduct;

        public Text levelMessage;
        public GameObject imgTap, imgDrag;

        public GameObject powerups;

        private bool _undoEnabled;
        private Vector2 _targetFill;
        private LevelManager _levelManager;

        /// <summary>
        /// Finds the LevelManager lazily and caches it, searching the scene again while none is
        /// found.
        /// </summary>
        public LevelManager LevelManager
        {
            get
            {
                if (!_levelManager)
                {
                    _levelManager = FindObjectOfType<LevelManager>();
                }
                return _levelManager;
            }
        }

        void Start()
        {
            foreach (var button in btnProduct)
            {
                // List to button click event
                button.OnClick += OnProductButton;
            }
        }

        void OnDestroy()
        {
            foreach (var button in btnProduct)
            {
                // Stop listening to button click event
                button.OnClick -= OnProductButton;
            }
        }

        /// <summary>
        /// Sets the powerups that the user should see. This is sorta hard-coded, but it works for right now...
        /// </summary>
        /// <param name="show">Which powerups to show</param>
        public void SetPowerUpsEnabled(bool[] show)
        {
            // show is indexed by LevelPowerup and each entry toggles the button at the same index,
            // so show must not be longer than btnProduct.
            _undoEnabled = show[(int)LevelPowerup.Undo];
            for (int i = 0; i < show.Length; i++)
            {
                btnProduct[i].gameObject.SetActive(show[i]);
            }
            // The undo button always starts hidden; its enabled flag is kept so SetUndoActive can
            // show it later.
            btnProduct[(int)LevelPowerup.Undo].gameObject.SetActive(false);
        }

        public void SetUndoActive(bool isActive)
        {
            btnProduct[(int)LevelPowerup.Undo].gameObject.SetActive(_undoEnabled && isActive);
        }

        /// <summary>
        /// Updates the level UI.  One place to add updates!
        /// </summary>
        public void UpdateUI()
        {
            UpdateProductButtons();
        }

        private void OnProductButton(string arg)
        {
            // The button arg is one-based, so an arg of "1" uses product 0.
            LevelManager.UseProduct(int.Parse(arg) - 1);
        }

        /// <summary>
        /// Updates the product buttons to the user's inventory
        /// </summary>
        public void UpdateProductButtons()
        {
            foreach (var button in btnProduct)
            {
                // Each label shows the owned count of the consumable whose name sits at the
                // button's one-based arg minus one.
                button.Label.text = Manager.Data.Player.Extras.GetConsumableIAP(Defaults.iapConsumablesNames[int.Parse(button.arg) - 1]).Owned.ToString();
            }
        }

        /// <summary>
        /// Highlights a powerup which directs the user
        /// </summary>
        /// <param name="index">Product button index</param>
        public void HighlightProductButton(int index, bool autoHide = true)
        {
            for (int i = 0; i < btnProduct.Length; i++)
            {
                // Only the button at index gets its highlight, so an index of -1 or out of range
                // turns every highlight off.
                btnProduct[i].animationObject.SetActive(i == index);
            }
            // A negative index only clears highlights and starts no timer.
            if (autoHide && index >= 0)
            {
                StartCoroutine(StopHightlight(index));
            }
        }

        /// <summary>
        /// Updates the star count
        /// </summary>
        public void UpdateStars(int starCount)
        {
            // While the level creator's test UI is active its star row is updated instead of this
            // one.
            if (LevelCreatorUI.Instance && LevelCreatorUI.Instance.TestUIActive)
            {
                for (int i = 0; i < LevelCreatorUI.Instance.stars.Length; i++)
                {
                    LevelCreatorUI.Instance.stars[i].GetChild(0).gameObject.SetActive(i < starCount);
                }
            }
            else
            {
                for (int i = 0; i < stars.Length; i++)
                {
                    // The first starCount stars have their child shown; for a starCount of 2 only
                    // stars 0 and 1 light up.
                    stars[i].GetChild(0).gameObject.SetActive(i < starCount);
                }
            }
        }

        /// <summary>
        /// Sets the message for the level.
        /// </summary>
        public void SetMessage(string message)
        {
            levelMessage.text = string.Empty;
            imgTap.SetActive(false);
            imgDrag.SetActive(false);
            // Only the exact, case-sensitive words "Tap" and "Drag" show a hint image; in those
            // cases the text stays empty.
            if (message.Equals("Tap"))
            {
                imgTap.SetActive(true);
            }
            else if (message.Equals("Drag"))
            {
                imgDrag.SetActive(true);
            }
            else
            {
                levelMessage.text = message;
            }
        }

        /// <summary>
        /// Shows the message in the visible state or not.
        /// </summary>
        public void ShowMessage(bool show, bool useFade)
        {
            if (!show)
            {
                // The hint images are hidden at once even when fading, because the fade only
                // changes the text colour.
                imgTap.SetActive(false);
                imgDrag.SetActive(false);
            }
            if (!useFade)
            {
                // The colour is always reset to white, so only the alpha of any earlier colour
                // matters.
                levelMessage.color = new Color(1, 1, 1, show ? 1 : 0);
            }
            else
            {
                StartCoroutine(FadeMessage(show ? 1 : 0));
            }
        }

        // Stop the highlight for the product after n seconds.
        private IEnumerator StopHightlight(int index)
        {
            // WaitForSeconds uses scaled time, unlike the unscaled timing of the fade.
            yield return new WaitForSeconds(3);
            btnProduct[index].animationObject.SetActive(false);
        }

        private IEnumerator FadeMessage(float fadeTo)
        {
            var amt = 0f;
            var startAlpha = levelMessage.color.a;
            while (amt < 1)
            {
                // The step is doubled, so a fade takes about half a second and starts from the
                // current alpha rather than from 0 or 1.
                amt += 2f * Time.unscaledDeltaTime;
                levelMessage.color = new Color(1, 1, 1, Mathf.Lerp(startAlpha, fadeTo, amt));
                yield return null;
            }
        }
    }
}

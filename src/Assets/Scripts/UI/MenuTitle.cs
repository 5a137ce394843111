/*
 * Runs the title menu. Start subscribes the play and create buttons and OnDestroy removes the same
 * handlers. The menu shows or hides the options panel with a scale coroutine. It flips sound and
 * live-broadcast state on the shared managers, then refreshes each pair of on/off buttons from
 * that state. Play first hands control to the title animation, and the level selector opens only
 * when the animation declines.
 */
namespace Assets.Scripts.UI
{
    using System.Collections;

    using Managers;

    using UI.Widgets;

    using UnityEngine;
    using UnityEngine.UI;

    public class MenuTitle : MonoBehaviour
    {
        [Header("Parent")]
        [SerializeField]
        private MenuParent _parent;

        [Header("Play Game")]
        [SerializeField]
        private GraphicButton _buttonPlay;

        [SerializeField]
        private GraphicButton _buttonCreate;

        public ComicAnimation titleAnimation;
        public GameObject optionsPanel;
        public GameObject btnSoundOn;
        public GameObject btnSoundOff;
        public GameObject btnStartLive;
        public GameObject btnStopLive;
        public GameObject createButtonLock;
        /// <summary>
        /// Handle to the running options coroutine, kept so the next tap can stop it. It is not
        /// cleared when the coroutine finishes.
        /// </summary>
        private Coroutine _optionsAnimation;

        private void Start()
        {
            _buttonPlay.OnClick += OnClickPlay;
            _buttonCreate.OnClick += OnCreateClick;

            // Sets the sound and live button pairs from the current manager state before any
            // click.
            UpdateSoundButton();
            UpdateLiveButton();
        }

        private void OnDestroy()
        {
            _buttonPlay.OnClick -= OnClickPlay;
            _buttonCreate.OnClick -= OnCreateClick;
        }

        public void OnOptionsClick()
        {
            // A tap during the scale animation stops it before the next one starts.
            if (this._optionsAnimation != null)
            {
                this.StopCoroutine(this._optionsAnimation);
            }
            // The direction comes from whether the panel is active. A hiding panel stays active
            // until its animation ends, so a tap during a hide restarts the hide from full scale
            // instead of reversing it.
            this._optionsAnimation = this.StartCoroutine(this.AnimateOptions(!this.optionsPanel.activeInHierarchy));
            // Manager.Audio can be missing, so every use of it is guarded.
            if (Manager.Audio)
            {
                Manager.Audio.PlayMenuClick();
            }
        }

        public void OnSoundClicked()
        {
            if (Manager.Audio)
            {
                Manager.Audio.SoundOn = !Manager.Audio.SoundOn;
                Manager.Audio.PlayMenuClick();
            }

            // Runs outside the guard; UpdateSoundButton checks for the audio manager itself.
            UpdateSoundButton();
        }

        public void OnStartLiveClicked()
        {
            Manager.ReplayManager.StartBroadcast();
            // Visibility is read back from ReplayManager after the call, not set directly, so the
            // buttons match whatever state StartBroadcast leaves.
            UpdateLiveButton();
        }

        public void OnStopLiveClicked()
        {
            Manager.ReplayManager.StopBroadcast();
            UpdateLiveButton();
        }

        public void OnFacebookClicked()
        {
            if (Manager.Audio)
            {
                Manager.Audio.PlayMenuClick();
            }

            Manager.AWSManager.ShareGameViaFacebook();
        }

        public void OnShopClicked()
        {
            if (Manager.Audio)
            {
                Manager.Audio.PlayMenuClick();
            }

            Manager.MainMenu.ShowStore();
            Manager.MainMenu.store.Init(0);
        }

        public void OnClick(Button button)
        {
            if (Manager.Audio)
            {
                Manager.Audio.PlayMenuClick();
            }
        }

        public void OnClickPlay(string arg)
        {
            // When the animation's Init returns true, this handler stops here and does not open
            // the options panel change, the level selector or the stage sound.
            if (this.PlayTitleAnimation(arg, true, false))
            {
                return;
            }

            this.optionsPanel.SetActive(false);
            this._parent.ShowLevelSelector(true);
            MenuLevelSelector.Init(true);

            if (Manager.Audio)
            {
                Manager.Audio.PlayStageChange();
            }
        }

        public void PlayTitleAnimation()
        {
            // Public entry that forces the animation to play without continuing to level select.
            this.PlayTitleAnimation(string.Empty, false, true);
        }

        private void OnCreateClick(string arg)
        {
            Manager.AWSManager.LoginLevelCreator();
        }

        /// <summary>
        /// Updates live button visibility
        /// </summary>
        private void UpdateLiveButton()
        {
            // When live is unsupported, both buttons are hidden. Otherwise exactly one shows,
            // chosen by IsBroadcasting.
            this.btnStartLive.SetActive(Manager.ReplayManager.SupportsLive && !Manager.ReplayManager.IsBroadcasting);
            this.btnStopLive.SetActive(Manager.ReplayManager.SupportsLive && Manager.ReplayManager.IsBroadcasting);
        }

        /// <summary>
        /// Update sound button visibility
        /// </summary>
        private void UpdateSoundButton()
        {
            if (Manager.Audio)
            {
                // The "on" button is shown while sound is off, and the "off" button while it is
                // on.
                btnSoundOn.SetActive(!Manager.Audio.SoundOn);
                btnSoundOff.SetActive(Manager.Audio.SoundOn);
            }
        }

        /// <summary>
        /// Plays the title animation
        /// </summary>
        private bool PlayTitleAnimation(string playArg, bool continueToLevelSelect, bool forcePlay)
        {
            // The animation always receives the empty string, whatever playArg holds.
            return this.titleAnimation.Init(string.Empty, continueToLevelSelect, forcePlay);
        }

        /// <summary>
        /// Show or hide the options panel
        /// </summary>
        /// <param name="show">bool to show or hide</param>
        private IEnumerator AnimateOptions(bool show)
        {
            // Showing grows the panel from zero to full scale, and hiding shrinks it back to zero.
            Vector3 startScale = show ? Vector3.zero : Vector3.one;
            Vector3 endScale = show ? Vector3.one : Vector3.zero;

            var rt = this.optionsPanel.GetComponent<RectTransform>();
            float amt = 0f;

            if (show)
            {
                // The panel is activated before growing, so it is visible for the whole animation.
                this.optionsPanel.SetActive(true);
            }

            while (amt < 1f)
            {
                // Time is unscaled, so the animation also runs while Time.timeScale is 0. At 60
                // fps each frame adds about 0.1, so the animation takes about 10 frames (1/6 s).
                // Lerp clamps, so an overshoot past 1 lands exactly on endScale.
                amt += 6f * Time.unscaledDeltaTime;
                rt.localScale = Vector3.Lerp(startScale, endScale, amt);
                yield return null;
            }

            if (!show)
            {
                // The panel is deactivated only after it has shrunk fully.
                this.optionsPanel.SetActive(false);
            }
        }
    }
}

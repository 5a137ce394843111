namespace Assets.Scripts.UI
{
    using System.Collections;
    using Managers;
    using UnityEngine;

    /// <summary>
    /// A comic strip shown page by page over the menus. It plays once, unless forced; when it
    /// plays on the way to the level selector, it goes on there itself at the end.
    /// </summary>
    public class ComicAnimation : MonoBehaviour
    {
        public GameObject comic;
        public GameObject[] pages;
        public float secondsPerPage = 2f;

        private bool _isPlaying;

        public bool IsPlaying
        {
            get { return _isPlaying; }
        }

        private string PlayedKey
        {
            get { return "Comic_" + gameObject.name; }
        }

        /// <summary>
        /// Returns true when the comic takes over.
        /// </summary>
        public bool Init(string arg, bool continueToLevelSelect, bool forcePlay)
        {
            if (_isPlaying || (!forcePlay && PlayerPrefs.GetInt(PlayedKey, 0) == 1))
            {
                return false;
            }
            PlayerPrefs.SetInt(PlayedKey, 1);
            StartCoroutine(Play(continueToLevelSelect));
            return true;
        }

        private IEnumerator Play(bool continueToLevelSelect)
        {
            _isPlaying = true;
            comic.SetActive(true);
            foreach (GameObject page in pages)
            {
                page.SetActive(true);
                // Unscaled, so a comic also plays while the game is paused.
                float shown = 0f;
                while (shown < secondsPerPage)
                {
                    shown += Time.unscaledDeltaTime;
                    yield return null;
                }
            }
            foreach (GameObject page in pages)
            {
                page.SetActive(false);
            }
            comic.SetActive(false);
            _isPlaying = false;

            if (continueToLevelSelect)
            {
                Manager.MainMenu.ShowLevelSelector(true);
                MenuLevelSelector.Init(true);
                Manager.Audio.PlayStageChange();
            }
        }
    }
}

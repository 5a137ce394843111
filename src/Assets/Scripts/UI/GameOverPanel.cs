namespace Assets.Scripts.UI
{
    using System.Collections;
    using Enums;
    using Extensions;
    using Managers;
    using UI.Widgets;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The game-over card shown over the success and failure posters: the stars won, one star at a
    /// time, the colours of the blobs left and the level number, with buttons for the next level,
    /// a retry, the menu and the replay.
    /// </summary>
    public class GameOverPanel : MonoBehaviour
    {
        public GameObject[] stars;
        public Image[] remainingBlobs;
        public Text txtLevelNumber;
        public GraphicButton btnNext;
        public GraphicButton btnRetry;
        public GraphicButton btnMenu;
        public GraphicButton btnReplay;
        public float secondsPerStar = 0.5f;

        private bool _isAnimating;

        public bool IsAnimating
        {
            get { return _isAnimating; }
        }

        private void Awake()
        {
            btnNext.OnClick += OnNext;
            btnRetry.OnClick += OnRetry;
            btnMenu.OnClick += OnMenu;
            btnReplay.OnClick += OnReplay;
        }

        private void OnDestroy()
        {
            btnNext.OnClick -= OnNext;
            btnRetry.OnClick -= OnRetry;
            btnMenu.OnClick -= OnMenu;
            btnReplay.OnClick -= OnReplay;
        }

        /// <summary>
        /// levelIndex is -1 for a creator level, which has no number; the next button shows only
        /// once the level is completed.
        /// </summary>
        public void Init(int starCount, BlobColor[] remainingBlobColors, bool isDynamicLevel, int levelIndex)
        {
            gameObject.SetActive(true);
            txtLevelNumber.text = isDynamicLevel ? string.Empty : Manager.Data.Player.Progress.GetLevel(levelIndex).Number;
            btnNext.gameObject.SetActive(isDynamicLevel || Manager.Data.Player.Progress.GetLevel(levelIndex).Status == LevelStatus.Completed);
            for (int i = 0; i < remainingBlobs.Length; i++)
            {
                remainingBlobs[i].gameObject.SetActive(i < remainingBlobColors.Length);
                if (i < remainingBlobColors.Length)
                {
                    remainingBlobs[i].color = remainingBlobColors[i].GetColor();
                }
            }
            foreach (GameObject star in stars)
            {
                star.SetActive(false);
            }
            StartCoroutine(ShowStars(starCount));
        }

        public void ShowReplayButton(bool show)
        {
            btnReplay.gameObject.SetActive(show);
        }

        private IEnumerator ShowStars(int starCount)
        {
            _isAnimating = true;
            for (int i = 0; i < starCount && i < stars.Length; i++)
            {
                // Unscaled, as the game is stopped behind the poster.
                float waited = 0f;
                while (waited < secondsPerStar)
                {
                    waited += Time.unscaledDeltaTime;
                    yield return null;
                }
                stars[i].SetActive(true);
                Manager.Audio.PlayStarDing();
            }
            _isAnimating = false;
        }

        private void OnNext(string arg)
        {
            Take(Manager.LevelManager.GoNext);
        }

        private void OnRetry(string arg)
        {
            Take(Manager.LevelManager.OnRetryClick);
        }

        private void OnMenu(string arg)
        {
            Take(Manager.LevelManager.GoMenu);
        }

        /// <summary>
        /// Hides the card only when the level manager takes the tap: it refuses one while it
        /// performs an action, such as the poster's curl, and the card then stays for the next.
        /// </summary>
        private void Take(System.Action action)
        {
            if (!Manager.LevelManager.IsPerformingAction)
            {
                action();
                gameObject.SetActive(!Manager.LevelManager.IsPerformingAction);
            }
        }

        private void OnReplay(string arg)
        {
            Manager.ReplayManager.PlayLastRecording();
        }
    }
}

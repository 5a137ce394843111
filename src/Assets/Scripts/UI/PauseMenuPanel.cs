/*
 * Fills the pause poster. The next and menu buttons call LevelManager, and a live-broadcast pair
 * toggles ReplayManager. UpdateUI refreshes the live buttons, the star row and the level number
 * from the managers. Its name matches the message Posters sends with SendMessage before showing a
 * poster.
 */
namespace Assets.Scripts.UI
{
    using Helpers;

    using Managers;

    using UI.Widgets;

    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class PauseMenuPanel : MonoBehaviour
    {
        public GameObject btnStartLive;
        public GameObject btnStopLive;

        public GraphicButton nextButton;

        public GraphicButton menuButton;
        public GameObject[] stars;
        public Text txtLevelNumber;
        public GameObject levelNumberGraphic;

        private void Start()
        {
            nextButton.OnClick += GoNext;
            menuButton.OnClick += GoMenu;
        }

        private void OnDestroy()
        {
            nextButton.OnClick -= GoNext;
            menuButton.OnClick -= GoMenu;
        }

        public void OnStartLiveClick()
        {
            // Sets the buttons directly before the call, unlike UpdateUI, which derives them from
            // ReplayManager.
            this.btnStartLive.SetActive(false);
            this.btnStopLive.SetActive(true);

            Manager.ReplayManager.StartBroadcast();
        }

        public void OnStopLiveClick()
        {
            this.btnStartLive.SetActive(true);
            this.btnStopLive.SetActive(false);

            Manager.ReplayManager.StopBroadcast();
        }

        public void UpdateUI()
        {
            btnStartLive.SetActive(Manager.ReplayManager.SupportsLive && !Manager.ReplayManager.IsBroadcasting);
            btnStopLive.SetActive(Manager.ReplayManager.SupportsLive && Manager.ReplayManager.IsBroadcasting);

            // The true argument is passed through to GetNumberOfStars unchanged.
            ShowStars(Manager.LevelManager.GetNumberOfStars(true));

            // The "DynamicLevel" scene has no level number, so the graphic is hidden and the text
            // is cleared.
            if (SceneManager.GetActiveScene().name.Equals("DynamicLevel"))
            {
                this.levelNumberGraphic.SetActive(false);
                this.txtLevelNumber.text = string.Empty;
            }
            else
            {
                this.levelNumberGraphic.SetActive(true);
                this.txtLevelNumber.text = Manager.LevelManager.CurrentLevelData.Number;
            }
        }

        public void ShowStars(int starsToShow = 0)
        {
            // Asking for more stars than there are slots, or having no array, logs an error and
            // leaves every star unchanged. Fewer is fine: with 3 slots and starsToShow 2, slots 0
            // and 1 show and slot 2 hides.
            if (stars == null || stars.Length < starsToShow)
            {
                CustomLogger.LogError("Number of stars does not match number in array", null);
                return;
            }

            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].SetActive(i < starsToShow);
            }
        }

        // Controller calls
        private void GoMenu(string arg)
        {
            Manager.LevelManager.GoMenu();
        }

        private void GoNext(string arg)
        {
            Manager.LevelManager.GoNext();
        }
    }
}

using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// Starts the game's flow when the game launches: the title screen, or the level selection
    /// when the player last left a level for the menu.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        private const string LoadLevelSelectionKey = "LoadLevelSelection";

        private void Start()
        {
            if (PlayerPrefs.GetInt(LoadLevelSelectionKey, 0) == 1)
            {
                PlayerPrefs.SetInt(LoadLevelSelectionKey, 0);
                Manager.MainMenu.ShowLevelSelector(true);
                MenuLevelSelector.Init(false);
            }
            else
            {
                Manager.MainMenu.Init();
            }
            Manager.Audio.PlayMenuMusic();
        }

        /// <summary>
        /// Back to the title screen, loading the menu scene first when a level is showing.
        /// </summary>
        public static void BackToMainMenu()
        {
            if (SceneManager.GetActiveScene().name.Equals("MenuMain"))
            {
                Manager.MainMenu.ShowTitle();
            }
            else
            {
                Manager.LevelManager.LoadMenu(false);
            }
        }
    }
}

/*
 * Handles the level menu's back button, which returns to the main menu and plays the menu click;
 * other buttons passed to OnClick do nothing.
 */
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class MenuLevel : MonoBehaviour
    {
        [Header("Navigation")]
        [SerializeField]
        private Button _buttonBack;

        public void OnClick(Button button)
        {
            if (button == _buttonBack)
            {
                GameManager.BackToMainMenu();
                Manager.Audio.PlayMenuClick();
            }
        }
    }
}

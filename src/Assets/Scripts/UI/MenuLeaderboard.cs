/*
 * Handles the leaderboard menu's navigation: the back button returns to the title screen through
 * the parent menu and plays the menu click sound.
 */
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class MenuLeaderboard : MonoBehaviour
    {
        [Header("Parent")]
        [SerializeField]
        private MenuParent _parent;

        [Header("Navigation")]
        [SerializeField]
        private Button _buttonBack;

        #region MonoBehaviour Methods
        void Start()
        {
        }
        #endregion

        #region Actions/Events

        public void OnClick(Button button)
        {
            // Any button other than the back button is ignored.
            if (button == _buttonBack)
            {
                _parent.ShowTitle();
                Manager.Audio.PlayMenuClick();
            }
        }
        #endregion
    }
}

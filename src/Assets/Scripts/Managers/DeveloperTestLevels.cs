using UnityEngine;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// The developer panel, shown to the admin accounts only. Its static switches let an
    /// automated tester play every level's walkthrough in turn, and make power-ups free.
    /// </summary>
    public class DeveloperTestLevels : MonoBehaviour
    {
        public static DeveloperTestLevels Instance;

        public static bool _automatedTester;
        public static bool TestIAPS;

        public GameObject panel;

        private void Awake()
        {
            Instance = this;
        }

        public void SetActive()
        {
            panel.SetActive(true);
        }

        /// <summary>
        /// At game over under the automated tester: a won level goes on to the next one, a lost
        /// one is tried again.
        /// </summary>
        public static void LoadNextLevelAuto(bool won)
        {
            if (won)
            {
                Manager.LevelManager.GoNext();
            }
            else
            {
                Manager.LevelManager.OnRetryClick();
            }
        }
    }
}

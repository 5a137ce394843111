/*
 * Scene-wide hub that holds one reference to each game service and exposes them through static
 * properties, all of which resolve through the private Instance lookup. Most references are
 * assigned in the inspector. The IAP manager is instead built in Awake, and the input manager and
 * main menu are found in the scene on first use and cached. Awake keeps the first hub alive across
 * scene loads and destroys any later duplicate. Pausing the application saves player data through
 * the data service.
 */
using Assets.Scripts.Helpers;
using Assets.Scripts.Misc;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Managers
{
    public class Manager : MonoBehaviour
    {
        public GameObject cameraPrefab;
        public GameObject backgroundPrefab;
        [SerializeField]
        private DataManager _data;
        [SerializeField]
        private GameManager _game;
        [SerializeField]
        private AudioManager _audio;
        [SerializeField]
        private GameUpManager _gameUp;
        [SerializeField]
        private AWSManager _aws;
        [SerializeField]
        private ZIndexManager _zIndexManager;
        [SerializeField]
        private AnalyticsManager _analytics;
        [SerializeField]
        private EventManager _events;
        [SerializeField]
        private LevelManager _levelManager;
        [SerializeField]
        private ReplayManager _replayManager;
        private IAPManager _IAPManager;
        [SerializeField]
        private PowerUpManager _powerUp;
        [SerializeField]
        private Walkthrough.Playback _playback;
        [SerializeField]
        private TimeManager _timeManager;
        [SerializeField]
        private UndoManager _undoManager;
        [SerializeField]
        private UI.InputManager _inputManager;
        /// <summary>
        /// Set the first time Instance runs a scene search, even if that search finds nothing;
        /// IsReady combines it with a live-instance check.
        /// </summary>
        public static bool hasBeenCreated = false;

        MenuParent _ui;
        private static Manager _instance;
        public static bool IsReady
        {
            // Reads the cached field directly rather than going through Instance, so asking
            // whether the hub is ready never triggers a scene search; a destroyed hub compares as
            // false through Unity's object-to-bool conversion.
            get { return hasBeenCreated && _instance; }
        }
        /// <summary>
        /// Each service property below goes through Instance, so the first call from any script may
        /// perform the scene search.
        /// </summary>
        public static DataManager Data
        {
            get { return Instance._data; }
        }
        public static GameManager Game
        {
            get { return Instance._game; }
        }
        public static AudioManager Audio
        {
            get { return Instance._audio; }
        }
        public static GameUpManager GameUp
        {
            get { return Instance._gameUp; }
        }
        public static AWSManager AWSManager
        {
            get { return Instance._aws; }
        }
        public static ZIndexManager ZIndexManager
        {
            get { return Instance._zIndexManager; }
        }
        public static AnalyticsManager Analytics
        {
            get { return Instance._analytics; }
        }
        public static EventManager Events
        {
            get { return Instance._events; }
        }
        public static LevelManager LevelManager
        {
            get { return Instance._levelManager; }
        }
        public static ReplayManager ReplayManager
        {
            get { return Instance._replayManager; }
        }
        public static IAPManager IAPManager
        {
            get { return Instance._IAPManager; }
        }
        public static PowerUpManager PowerUpManager
        {
            get { return Instance._powerUp; }
        }
        public static Walkthrough.Playback Playback
        {
            get { return Instance._playback; }
        }
        public static TimeManager TimeManager
        {
            get { return Instance._timeManager; }
        }
        public static UndoManager UndoManager
        {
            get { return Instance._undoManager; }
        }
        public static InputManager InputManager
        {
            get
            {
                // The scene is searched only when the inspector slot is empty or its object has
                // been destroyed; the result is cached on the hub for later calls.
                if (!Instance._inputManager)
                {
                   Instance._inputManager = FindObjectOfType<InputManager>();
                }
                return Instance._inputManager;
            }
        }
        public static MenuParent MainMenu
        {
            get
            {
                // Same lazy lookup as the input manager: the menu is searched for while the cached
                // reference is missing or destroyed.
                if (!Instance._ui)
                {
                    Instance._ui = FindObjectOfType<MenuParent>();
                }
                return Instance._ui;
            }
        }
        /// <summary>
        /// The scene is searched whenever no live instance is held, so a hub created or replaced
        /// after an earlier lookup is still found.
        /// </summary>
        private static Manager Instance
        {
            get
            {
                if (!_instance)
                {
                    // FindObjectOfType returns the first active Manager Unity finds; Awake
                    // compares against this to tell the kept hub from duplicates.
                    _instance = (Manager)FindObjectOfType(typeof(Manager));
                    hasBeenCreated = true;
                }
                return _instance;
            }
        }
        /// <summary>
        /// Kept across scene loads, so the services and the IAP manager created here survive level
        /// changes. The copy that a reload of its scene brings is dropped.
        /// </summary>
        private void Awake()
        {
            // When another hub is already held, this one is the extra copy; returning right after
            // Destroy keeps it from building a second IAP manager or changing the frame settings.
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            // Built with new here rather than assigned in the inspector, so the IAPManager
            // property returns null until the kept hub's Awake has run.
            _IAPManager = new IAPManager();
            // A value of 2 presents a frame every second vertical blank, e.g. 30 per second on a
            // 60 Hz display, in line with the 30-frame target set next.
            QualitySettings.vSyncCount = 2;
            Application.targetFrameRate = 30;
        }
        private void ValidateScene()
        {
            if (Camera.main.GetComponent<Physics2DRaycaster>() == null)
            {
                CustomLogger.LogError("Main Camera is incorrect, replace with prefab!!");
                Destroy(Camera.main);
                Instantiate(cameraPrefab);
            }
        }
        void OnApplicationPause(bool sendingPause)
        {
            // Saves only when the app goes into the background (true); returning to the foreground
            // does nothing.
            if (sendingPause)
            {
                Data.Save();
            }
        }
    }
}

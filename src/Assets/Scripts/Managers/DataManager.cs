using System.IO;
using Assets.Scripts.GameData;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// Owns the player's data: loads it when the game starts and writes it to the data folder on
    /// every Save, so progress, stars, scores, unlocks and consumables survive a restart.
    /// </summary>
    public class DataManager : MonoBehaviour
    {
        private const string FileName = "player.dat";

        private PlayerData _player;

        /// <summary>
        /// Set by any change to the player's data; cleared when it is saved.
        /// </summary>
        public bool IsDirty { get; set; }

        public PlayerData Player
        {
            get
            {
                if (_player == null)
                {
                    Load();
                }
                return _player;
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        private void Awake()
        {
            NotifyPropertyChanged.OnPropertyChanged += MarkDirty;
            Load();
        }

        private void OnDestroy()
        {
            NotifyPropertyChanged.OnPropertyChanged -= MarkDirty;
        }

        private void MarkDirty()
        {
            IsDirty = true;
        }

        /// <summary>
        /// A save from an older version is padded to the current level and consumable lists.
        /// </summary>
        private void Load()
        {
            PlayerData loaded = null;
            if (File.Exists(FilePath) && FileSerializer.DeSerialize(File.ReadAllBytes(FilePath), out loaded))
            {
                loaded.Progress.VerifyLevelCount();
                loaded.Extras.Verify();
            }
            _player = loaded ?? new PlayerData();
            IsDirty = false;
        }

        public void Save()
        {
            byte[] data;
            if (_player != null && FileSerializer.Serialize(_player, out data))
            {
                File.WriteAllBytes(FilePath, data);
                IsDirty = false;
            }
        }
    }
}

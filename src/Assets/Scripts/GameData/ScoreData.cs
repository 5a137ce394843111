/*
 * Serializable per-level score record: level name, extra blobs and minimum completion time.
 */
using System;

namespace Assets.Scripts.GameData
{
    [Serializable]
    public class ScoreData
    {
        public string levelName;
        public int extraBlobs;
        public int minCompletionTime;
    }
}

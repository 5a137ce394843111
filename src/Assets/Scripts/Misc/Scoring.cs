/*
 * Static score values for a level: each base amount is scaled by a level modifier and truncated to
 * int. A level's target time comes from the walkthrough recording.
 */
using UnityEngine;

namespace Assets.Scripts.Misc
{
    public static class Scoring
    {
        private static int _levelCompletionValue = 10000;
        private static int _extraBlobValue = 10000;
        private static int _perSecondValue = 1300;
        private static int _perStarValue = 10000;

        private const string dataPath = "Resources/eularVals.bytes";

        public static int LevelCompletionValue(float levelIndex)
        {
            return (int)(_levelCompletionValue * LevelModifier(levelIndex));
        }

        public static int ExtraBlobValue(float levelIndex)
        {
            return (int)(_extraBlobValue * LevelModifier(levelIndex));
        }

        public static int PerSecondValue (float levelIndex)
        {
            return (int)(_perSecondValue * LevelModifier(levelIndex));
        }

        public static int PerStarValue(float levelIndex)
        {
            return (int)(_perStarValue * LevelModifier(levelIndex));
        }

        public static float LevelModifier(float levelIndex)
        {
            if (levelIndex < 1)
                return 1;
            // Levels below 1 use a modifier of 1; from level 1 up each level adds 1%, e.g. level
            // 25 gives 1.25, so the per-second value becomes 1300 × 1.25 = 1625.
            return 1 + (levelIndex / 100);
        }

        public static int GetTimeForLevel(string levelName)
        {
            int time = (int)Assets.Scripts.Managers.Manager.Playback.GetRecordingTime();
            // A recording time under one second truncates to 0 and falls back to 30.
            if (time == 0)
                time = 30;
            return time;
        }
    }
}

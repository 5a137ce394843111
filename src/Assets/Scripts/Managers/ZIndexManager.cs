/*
 * Maps object and group kinds to z positions from their enum values, with posters fixed at 99.
 * Splat depths are handed out from the background-splat value, stepping down 0.0001 on each call
 * so every splat gets its own depth.
 */
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class ZIndexManager : MonoBehaviour
    {
        public static float GetZIndex(Enums.ObjectName objectName)
        {
            if (objectName == Enums.ObjectName.Poster)
            {
                return 99;
            }
            return (float)objectName;
        }
        public static float GetZIndex(Enums.GroupType groupType)
        {
            return (float)groupType;
        }

        private const float minorZDiff = .0001f;

        private float _splatZIndex = GetZIndex(Enums.ObjectName.Splat_BG);

        public float GetSplatZIndex()
        {
            return _splatZIndex -= minorZDiff;
        }
    }
}

using Assets.Scripts.Enums;

namespace Assets.Scripts.Blobs
{
    /// <summary>
    /// Values that depend on a blob's colour.
    /// </summary>
    public static class BlobValues
    {
        public const float BaseSpeed = 1f;

        /// <summary>
        /// Every colour walks at the same base speed.
        /// </summary>
        public static float GetSpeed(BlobColor color)
        {
            return BaseSpeed;
        }
    }
}

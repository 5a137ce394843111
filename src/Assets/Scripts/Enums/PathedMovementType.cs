/*
 * Three movement modes for pathed objects; Smooth is 0, the default.
 */
namespace Assets.Scripts.Enums
{
    public enum PathedMovementType
    {
        Smooth,
        OnlyWhenBlobFired,
        Timed
    }
}

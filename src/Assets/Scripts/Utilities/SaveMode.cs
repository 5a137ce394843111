/*
 * Two save modes; Normal is 0, so it is the default value.
 */
namespace Assets.Scripts.Utilities
{
    public enum SaveMode
    {
        Normal,
        Secure
    }
}

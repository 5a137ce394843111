/*
 * Two advertising states; Loaded is 0, so it is the default value.
 */
namespace Assets.Scripts.Enums
{
    public enum AdvertisingActivity
    {
        Loaded,
        Unloaded
    }
}

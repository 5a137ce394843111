/*
 * Level states; Not_Set is 0, so it is the default value.
 */
namespace Assets.Scripts.Enums
{
    public enum LevelStatus
    {
        Not_Set,
        Locked,
        Unlocked,
        Completed
    }
}

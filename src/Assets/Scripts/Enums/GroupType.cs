/*
 * Group kinds spaced ten apart; ObjectName uses these values as block starts.
 */
namespace Assets.Scripts.Enums
{
    public enum GroupType
    {
        Rope = 0,
        Path = 10,
        Wall = 20
    }
}

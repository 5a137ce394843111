/*
 * Right and Left are -1 and 1; value 0 names no member.
 */
namespace Assets.Scripts.Enums
{
    public enum Direction
    {
        Right = -1,
        Left = 1,
        Up = 2,
        Down = 3
    }
}

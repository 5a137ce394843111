/*
 * Three line kinds, implicitly numbered 0 (Straight) to 2 (Conveyor).
 */
namespace Assets.Scripts.Enums
{
    public enum LineTypes
    {
        Straight,
        Curve,
        Conveyor
    }
}

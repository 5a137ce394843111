/*
 * Eleven blob colors, implicitly 0 (Red) to 10 (Any), with Any last.
 */
namespace Assets.Scripts.Enums
{
    [System.Serializable]
    public enum BlobColor
    {
        Red,
        Blue,
        Yellow,
        Purple,
        Green,
        Orange,
        Brown,
        Water,
        White,
        Ninja,
        Any
    }
}

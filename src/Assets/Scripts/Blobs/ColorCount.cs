namespace Assets.Scripts.Blobs
{
    /// <summary>
    /// A colour and how many times it was counted.
    /// </summary>
    public class ColorCount<TKey, TValue>
    {
        public ColorCount(TKey colour, TValue count)
        {
            Colour = colour;
            Count = count;
        }

        public TKey Colour { get; private set; }
        public TValue Count { get; private set; }
    }
}

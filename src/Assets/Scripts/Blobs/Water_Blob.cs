namespace Assets.Scripts.Blobs
{
    /// <summary>
    /// A blob of water: it turns the coloured blob it meets into a copy of that blob, and a
    /// blender never reuses it as output.
    /// </summary>
    public class Water_Blob : BaseBlob
    {
    }
}

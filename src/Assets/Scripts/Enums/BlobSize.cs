/*
 * Two blob sizes; Regular is 0, the default value, and Small is 1.
 */
namespace Assets.Scripts.Enums
{
    public enum BlobSize
    {
        Regular,
        Small
    }
}

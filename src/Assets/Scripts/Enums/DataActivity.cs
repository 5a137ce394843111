/*
 * Three data reset kinds, valued 0 to 2 in declaration order.
 */
namespace Assets.Scripts.Enums
{
    public enum DataActivity
    {
        ResetCurrent,
        ResetAllData,
        ResetShopData
    }
}

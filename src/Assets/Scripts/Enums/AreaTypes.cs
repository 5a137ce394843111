/*
 * Five area kinds, implicitly valued 0 (Shed) through 4 (Factory).
 */
namespace Assets.Scripts.Enums
{
    public enum AreaTypes
    {
        Shed,
        Garden,
        House,
        Street,
        Factory
    }
}

/*
 * Contract for any type that exposes one parameterless, void ManageZIndex method.
 */
namespace Assets.Scripts.Components
{
    public interface IManageZIndex
    {
        void ManageZIndex();
    }
}

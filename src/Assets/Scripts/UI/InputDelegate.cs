namespace Assets.Scripts.UI
{
    using UnityEngine;

    /// <summary>
    /// The menu canvas's input panel; MenuParent holds it and nothing calls it.
    /// </summary>
    public class InputDelegate : MonoBehaviour
    {
    }
}

namespace Assets.Scripts.UI
{
    using UnityEngine;

    /// <summary>
    /// A named panel of the menu canvas that MenuParent and Posters turn on and off; a poster's
    /// page curl is its animator.
    /// </summary>
    public class CanvasSwitcher : MonoBehaviour
    {
        public string panelName;
        public PageTurn.CurlEffect animator;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}

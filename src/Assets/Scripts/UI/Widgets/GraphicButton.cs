/*
 * Swaps the sprite and label colour through the pointer callbacks sent by Unity's EventSystem, and
 * forwards a click as OnClick with the arg string. Press and Reset are virtual, so a subclass can
 * change the look while the pointer handling stays the same.
 */
namespace Assets.Scripts.UI.Widgets
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// A sprite button: pressing swaps in the pressed sprite and label colour, lifting or leaving
    /// puts the regular ones back, and a click raises OnClick with the button's arg.
    /// </summary>
    public class GraphicButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
    {
        public delegate void ClickEvent(string arg);
        public event ClickEvent OnClick;

        public string arg;
        public Text Label;
        public GameObject animationObject;
        public Image graphic;
        public Sprite pressedImage;
        public Sprite regularImage;
        public Color pressedColor = Color.white;
        public Color regularColor = Color.white;

        public void OnPointerDown(PointerEventData eventData)
        {
            Press();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Reset();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Leaving while held restores the regular look, so dragging off does not leave the
            // button drawn as pressed.
            Reset();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // With no subscriber the click is dropped; every handler receives the same arg, such
            // as the level index set by the level selector.
            if (OnClick != null)
            {
                OnClick(arg);
            }
        }

        public virtual void Press()
        {
            // Graphic and Label are both optional; a button without either still raises clicks.
            if (graphic)
            {
                graphic.sprite = pressedImage;
            }
            if (Label)
            {
                Label.color = pressedColor;
            }
        }

        public virtual void Reset()
        {
            if (graphic)
            {
                graphic.sprite = regularImage;
            }
            if (Label)
            {
                Label.color = regularColor;
            }
        }
    }
}

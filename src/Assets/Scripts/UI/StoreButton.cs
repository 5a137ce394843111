/*
 * A GraphicButton that, on press and reset, also swaps the optional "for" image sprite and
 * recolours both text labels along with the main graphic.
 */
namespace Assets.Scripts.UI
{
    using Widgets;

    using UnityEngine;
    using UnityEngine.UI;

    public class StoreButton : GraphicButton
    {
        public Text amtLabel;
        public Text costLabel;
        public Image forImage;
        public Sprite regularFor;
        public Sprite pressedFor;

        public override void Press()
        {
            graphic.sprite = pressedImage;

            // forImage is optional, but both labels must be assigned.
            if (forImage)
            {
                forImage.sprite = pressedFor;
            }

            amtLabel.color = pressedColor;
            costLabel.color = pressedColor;
        }

        public override void Reset()
        {
            graphic.sprite = regularImage;

            if (forImage)
            {
                forImage.sprite = regularFor;
            }

            amtLabel.color = regularColor;
            costLabel.color = regularColor;
        }
    }
}

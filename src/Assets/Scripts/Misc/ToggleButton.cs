/*
 * Two-sprite toggle that shows either its on or its off child. At start it joins a
 * ToggleButtonGroup found on itself or a parent.
 */
using UnityEngine;

namespace Assets.Scripts.Misc
{
    public class ToggleButton : MonoBehaviour
    {
        public SpriteRenderer buttonOnSprite;
        public SpriteRenderer buttonOffSprite;
        public bool isOn;
        [Tooltip("Set the order if required. Otherwise the order will be set by first come first serve")]
        public int orderInGroup = -1;

        void Start()
        {
            ToggleButtonGroup group = GetComponentInParent<ToggleButtonGroup>();
            if (group)
            {
                int order = group.Add(this);
                // A value of -1 means unset, so the button takes its registration index, e.g. the
                // third button to register gets 2; an order set in the inspector is kept even if
                // it differs from that index.
                if (orderInGroup == -1) { orderInGroup = order; }
            }
            SetSprite();      
        }
        public void Toggle()
        {
            isOn = !isOn;
            SetSprite();
        }
        public void Toggle(bool toOn)
        {
            isOn = toOn;
            SetSprite();
        }
        void SetSprite()
        {
            buttonOnSprite.gameObject.SetActive(isOn);
            buttonOffSprite.gameObject.SetActive(!isOn);
        }
    }
}

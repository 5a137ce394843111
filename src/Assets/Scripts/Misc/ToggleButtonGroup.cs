/*
 * Registry of toggle buttons, filled as each button starts. Buttons are looked up by their own
 * order value, and all of them can be switched off together.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Misc;

namespace Assets.Scripts.Misc
{
    public class ToggleButtonGroup : MonoBehaviour
    {
        List<ToggleButton> _toggleButtons = new List<ToggleButton>();
        public int Count
        {
            get { return _toggleButtons.Count; }
        }
        public int Add(ToggleButton newToggle)
        {
            _toggleButtons.Add(newToggle);
            // IndexOf returns the first match, so a button added twice gets its earlier index.
            return _toggleButtons.IndexOf(newToggle);
        }
        public ToggleButton Get(int id)
        {
            // Returns null when no button has that order.
            return _toggleButtons.FirstOrDefault(x => x.orderInGroup == id);
        }
        public void SetAllOff()
        {
            foreach(ToggleButton tb in _toggleButtons)
            {
                if (tb.isOn)
                {
                    // Only buttons that are on are flipped, so off buttons keep their state.
                    tb.Toggle();
                }
            }
        }
    }
}

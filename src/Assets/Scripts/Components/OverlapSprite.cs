/*
 * Recolours this object with the mix of its two linked portals' current colours, at full alpha,
 * whenever UpdateColors is called.
 */
using Assets.Scripts.Extensions;
using Assets.Scripts.Items;
using Assets.Scripts.Splats;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class OverlapSprite : Colorable
    {
        public PaintSplashPortal one;
        public PaintSplashPortal two;

        public void UpdateColors()
        {
            SetColor(one.CurrentColor.MixWith(two.CurrentColor), 1);
        }
    }
}

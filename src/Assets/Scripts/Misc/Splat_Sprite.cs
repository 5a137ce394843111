/*
 * Serializable pair of a splat sprite and its blurred texture, listed in SplatManager.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Misc
{
    [Serializable]
    public class Splat_Sprite
    {
        public Sprite sprite;
        public Texture2D blurredTexture;
    }

}

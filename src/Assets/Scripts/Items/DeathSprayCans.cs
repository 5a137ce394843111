/*
 * Keeps three saved spray colours and applies them to the first three particle systems in cans,
 * whenever one colour changes and again just before the cans start playing.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using LevelCreator;
using UnityEngine;

namespace Assets.Scripts.Items
{
    /// <summary>
    /// Up to three spray cans whose paint (particles tagged "Acid") kills the blobs it reaches.
    /// </summary>
    public class DeathSprayCans : BaseObject
    {
        public ParticleSystem[] cans;
        [SaveLC]
        public BlobColor sprayColor1;
        [SaveLC]
        public BlobColor sprayColor2;
        [SaveLC]
        public BlobColor sprayColor3;

        /// <summary>
        /// Index 0 and 1 pick the first two colours; any other index, negative or 3 and up, sets
        /// the third.
        /// </summary>
        public void SetColor(int canIndex, BlobColor color)
        {
            switch (canIndex)
            {
                case 0: sprayColor1 = color; break;
                case 1: sprayColor2 = color; break;
                default: sprayColor3 = color; break;
            }
            UpdateCans();
        }

        /// <summary>
        /// Colours are applied again before playing, so values written straight to the fields still
        /// reach the particles.
        /// </summary>
        public void StartCans()
        {
            UpdateCans();
            foreach (ParticleSystem can in cans)
            {
                can.Play();
            }
        }

        private void UpdateCans()
        {
            BlobColor[] colors = { sprayColor1, sprayColor2, sprayColor3 };
            // The loop stops at the shorter of cans and the three colours: with two cans only two
            // colours apply, and a fourth can keeps its own colour.
            for (int i = 0; i < cans.Length && i < colors.Length; i++)
            {
                cans[i].startColor = colors[i].GetColor();
            }
        }
    }
}

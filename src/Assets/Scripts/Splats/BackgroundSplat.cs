/*
 * Background splat mesh drawn on the Background sorting layer. It can grow from a scale of 0.1 to
 * a final scale. A new colour is applied to every vertex at once and then faded toward that
 * colour's dried shade by a coroutine; a later colour or a specific colour stops the fade.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using Assets.Scripts.Components;
using Assets.Scripts.Managers;

namespace Assets.Scripts.Splats
{
    public class BackgroundSplat : BaseObject
    {
        public float colorChangeSpeed = 3f;
        internal Mesh mesh;
        internal BlobColor currentColor;
        bool _colorUpdated;
        Coroutine _fade;

        void Start()
        {
            var renderer = GetComponent<Renderer>();
            renderer.sortingLayerName = "Background";
            renderer.sortingOrder = 3;
        }
    
        public void StartGrowing(float finalSize)
        {
            StartCoroutine(ResizeOverTime(finalSize));
        }

        /// <summary>
        /// Sets the full colour at once, then after 0.1 s fades it over 3 s; a later call stops the
        /// older fade.
        /// </summary>
        public void UpdateColor(BlobColor newColor)
        {
            if (_fade != null)
                StopCoroutine(_fade);
            currentColor = newColor;
            // The flag marks a fresh colour; the fade loop ends early whenever it is true.
            if (!_colorUpdated)
            {
                _colorUpdated = true;
            }
            mesh.colors32 = ObjectExtensions.CreateAndPopulateArray(newColor.GetColor(), mesh.colors32.Length);
            _fade = StartCoroutine(ChangeColorOverTime());
        }
        public void SetColorSpecific(Color32 newColor)
        {
            // Stops the growth as well as any fade, so a running fade never overwrites the
            // specific colour.
            StopAllCoroutines();
            mesh.colors32 = ObjectExtensions.CreateAndPopulateArray(newColor, mesh.colors32.Length);
        }
        public Color32 GetColorSpecific()
        {
            // Reads the first vertex only, relying on the writes in this class filling every
            // vertex with one colour.
            return mesh.colors32[0];
        }

        IEnumerator ResizeOverTime(float finalSize)
        {
            float elapsedTime = 0f;
            while (elapsedTime < SplatManager.splatGrowthInSeconds)
            {
                elapsedTime += Time.deltaTime;
                // Lerp clamps its factor, so a last frame that overshoots still lands exactly on
                // finalSize.
                float size = Mathf.Lerp(0.1f, finalSize, elapsedTime / SplatManager.splatGrowthInSeconds);
                transform.localScale = new Vector3(size, size);
                yield return null;
            }
        }
        IEnumerator ChangeColorOverTime()
        {
            float elapsedTime = 0f;
            Color32 startColor = currentColor.GetColor();
            Color32 endColor = currentColor.GetDriedColor();
            // This is scaled time, so with timeScale 0 both the wait and the fade stall.
            yield return new WaitForSeconds(SplatManager.splatGrowthInSeconds);
            // Cleared after the wait so that the fade can run; UpdateColor sets it again.
            _colorUpdated = false;
            while (elapsedTime < 3f && !_colorUpdated)
            {
                elapsedTime += Time.deltaTime;
                // Fades over 3 s of game time, e.g. at 1.5 s the colour is halfway between the
                // fresh and the dried shade.
                mesh.colors32 = ObjectExtensions.CreateAndPopulateArray(
                    Color32.Lerp(startColor, endColor, elapsedTime / 3f), mesh.colors32.Length);
                yield return null;
            }
        }
    }
}

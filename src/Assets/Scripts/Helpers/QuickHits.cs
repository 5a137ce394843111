/*
 * Static helpers for collecting components across a hierarchy and measuring combined sprite area.
 * GetAllComponentsOfType walks a transform and every descendant depth-first, parent before
 * children, and takes one component of type T per object. GetAggregateSpriteBounds uses that walk
 * to merge the bounds of active, enabled SpriteRenderers that lack IgnoreSpriteAggregate.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Scripts.Helpers
{
    public class QuickHits : MonoBehaviour
    {
        public static Bounds GetAggregateSpriteBounds(GameObject go)
        {
            Bounds tBounds = new Bounds();
            List<SpriteRenderer> tRenderers = GetAllComponentsOfType<SpriteRenderer>(go.transform);
            if (tRenderers != null && tRenderers.Count > 0)
            {
                foreach (SpriteRenderer tRenderer in tRenderers)
                {
                    if (tRenderer.gameObject.activeInHierarchy && tRenderer.enabled && tRenderer.GetComponent<IgnoreSpriteAggregate>() == null)
                    {
                        // The first counted renderer seeds the result, so the default zero-size
                        // bounds at the origin is not merged in. If no renderer counts, that
                        // default is returned.
                        tBounds = (tBounds == new Bounds()) ? tRenderer.bounds : tBounds;
                        tBounds.Encapsulate(tRenderer.bounds.min);
                        tBounds.Encapsulate(tRenderer.bounds.max);
                    }
                }
            }
            return tBounds;
        }
        public static List<T> GetAllComponentsOfType<T>(Transform transform)
        {
            List<T> list = new List<T>();

            GetComponentRecursive<T>(transform, list);

            return list;
        }

        private static void GetComponentRecursive<T>(Transform transform, List<T> list)
        {
            T tempComponent = transform.GetComponent<T>();
            if (!EqualityComparer<T>.Default.Equals(tempComponent, default(T)))
            {
                list.Add(tempComponent);
            }

            // Iterating a Transform visits its direct children, inactive ones included, and the
            // recursion reaches deeper levels.
            foreach (Transform child in transform)
            {
                GetComponentRecursive<T>(child, list);
            }
        }
    }
}

using System;
using UnityEngine;

namespace Assets.Scripts.Items
{
    /// <summary>
    /// A region on the "InfluenceRegion" layer that pushes the free blobs entering it: its owner
    /// (a fan) answers the push when asked.
    /// </summary>
    public class Influence : MonoBehaviour
    {
        public event Func<Vector2> OnInfluenceRequested;

        /// <summary>
        /// The sum of the pushes the owners answer; none without an owner.
        /// </summary>
        public Vector2 GetInfluence()
        {
            Vector2 influence = Vector2.zero;
            if (OnInfluenceRequested != null)
            {
                foreach (Func<Vector2> request in OnInfluenceRequested.GetInvocationList())
                {
                    influence += request();
                }
            }
            return influence;
        }
    }
}

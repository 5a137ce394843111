/*
 * Serializable holder that pairs a LineRenderer with two stored positions, a start and an end.
 */
using UnityEngine;
using System;

namespace Assets.Scripts.Groups
{
    [Serializable]
    public class LineRendererExtended
    {
        public LineRenderer lineRenderer;
        public Vector3 startPos;
        public Vector3 endPos;
    }
}

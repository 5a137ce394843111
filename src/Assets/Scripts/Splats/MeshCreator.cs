/*
 * Holds a splat prefab reference and a helper that builds UV coordinates from vertex positions.
 */
using UnityEngine;

namespace Assets.Scripts.Splats
{
    public class MeshCreator : MonoBehaviour
    {

        public GameObject splatPrefab;

        /// <summary>
        /// Each UV is the vertex's x and y with z dropped, so the UVs are in the mesh's local
        /// units.
        /// </summary>
        private static Vector2[] UVWrap(Vector3[] vertices)
        {
            Vector2[] coords = new Vector2[vertices.Length];

            for (int i = 0; i < vertices.Length; i++)
            {
                coords[i] = new Vector2(vertices[i].x, vertices[i].y);
            }

            return coords;
        }
    }
}

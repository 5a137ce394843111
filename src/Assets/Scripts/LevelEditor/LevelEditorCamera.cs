/*
 * Starts the level editor camera at its widest orthographic size of 9.7 and records the transform
 * position at that zoom.
 */
using UnityEngine;

namespace Assets.Scripts.LevelEditor
{
    public class LevelEditorCamera : MonoBehaviour
    {
        public Camera cam;

        private Vector3 _minZoomPos;

        private float _minZoom = 9.7f;
        private float _maxZoom = 6f;

        void Start()
        {
            cam.orthographicSize = _minZoom;
            _minZoomPos = transform.position;
        }
    }
}

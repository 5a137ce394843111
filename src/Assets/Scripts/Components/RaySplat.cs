/*
 * Colours a splat mesh so that only vertices with a clear line from the splat's centre show
 * colour, using rays blocked by the Obstacle layer, and then fades that colour toward a dried
 * shade. Init starts four quadrant sweeps that walk the vertices as a grid 12 wide and fill the
 * shared _colors array one row per frame. The last sweep to finish starts the dry-out. UpdateColor
 * and SetColorSpecific recolour the mesh while keeping its visible shape, and both stop any fade
 * already running.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class RaySplat : BaseObject
    {
        public MeshFilter mf;
        public float colorChangeSpeed = 3;
        private Mesh _mesh;


        private Vector3[] _verts;
        private Color32[] _colors;
        private Transform _transform;
        private LayerMask _mask;
        private Color32 _color;
        /// <summary>
        /// Transparent twin of _color. Init and UpdateMeshColor rebuild it from the current colour
        /// with alpha 0, so hidden vertices keep the hue.
        /// </summary>
        private Color32 _clear = new Color32(255,255,255,0);
        private BlobColor _currentColor;
        /// <summary>
        /// Count of RaycastColors sweeps still running; the dry-out starts only when it drops back
        /// to zero.
        /// </summary>
        private int _runningSweeps = 0;
        /// <summary>
        /// Set by UpdateColor and cleared by ChangeColorOverTime after its growth wait; while it is
        /// true the fade loop exits.
        /// </summary>
        private bool _colorUpdated = false;
        private Coroutine _dryOut;

        void Start()
        {
            Renderer rend = GetComponent<Renderer>();
            rend.sortingLayerName = "Background";
            rend.sortingOrder = 3;
        }
    
        public void Init(BlobColor color)
        {
            _currentColor = color;
            _clear = _color = color.GetColor();
            _clear.a = 0;
            _mesh = mf.mesh;
            _verts = _mesh.vertices;
            // The new array starts all zero, so every vertex is transparent until a sweep reaches
            // it.
            _colors = new Color32[_verts.Length];
            _mesh.colors32 = _colors;
            _mask = LayerMask.GetMask("Obstacle");
            _transform = transform;
            // Four sweeps start from vertex (6,6), one per quadrant direction. For example, (-1,1)
            // walks x from 6 down to 0 and y from 6 up to 11, so row 6 and column 6 are visited by
            // more than one sweep.
            StartCoroutine(RaycastColors(6, 6, 1, 1, 0, 12, 0, 12, 12));
            StartCoroutine(RaycastColors(6, 6, 1, -1, 0, 12, 0, 12, 12));
            StartCoroutine(RaycastColors(6, 6, -1, 1, 0, 12, 0, 12, 12));
            StartCoroutine(RaycastColors(6, 6, -1, -1, 0, 12, 0, 12, 12));
        }

        public void UpdateColor(BlobColor newColor)
        {
            // The running dry-out is stopped, so it cannot lerp back toward the old colour.
            if (_dryOut != null)
                StopCoroutine(_dryOut);
            _currentColor = newColor;
            if (!_colorUpdated)
            {
                _colorUpdated = true;
            }
            UpdateMeshColor(newColor.GetColor());
            _dryOut = StartCoroutine(ChangeColorOverTime());
        }
        /// <summary>
        /// Should only be used to fade out object
        /// </summary>
        public void SetColorSpecific(Color32 newColor)
        {
            if (_dryOut != null)
                StopCoroutine(_dryOut);
            UpdateMeshColor(newColor);
        }

        public Color32 GetColorSpecific()
        {
            // Returns the first visible vertex colour. If no vertex is visible, it falls back to
            // the first mesh colour, which is then transparent.
            foreach (Color32 c in _colors)
            {
                if (c.a > 0)
                {
                    return c;
                }
            }
            return _mesh.colors32[0];
        }

        private void UpdateMeshColor(Color32 newColor)
        {
            _clear = _color = newColor;
            _clear.a = 0;
            for (int i = 0; i < _colors.Length; i++)
            {
                // Only each vertex's visibility is kept from before, so the raycast shape survives
                // colour changes. A newColor with alpha 0 leaves every vertex at alpha 0 from then
                // on.
                if (_colors[i].a > 0)
                {
                    _colors[i] = _color;
                }
                else
                {
                    _colors[i] = _clear;
                }
            }
            _mesh.colors32 = _colors;

        }

        private IEnumerator ChangeColorOverTime()
        {
            float elapsedTime = 0;
            Color32 startColor = _currentColor.GetColor();
            Color32 endColor = _currentColor.GetDriedColor();
            // Waits out the splat's growth time before fading. Clearing _colorUpdated after the
            // wait lets a later UpdateColor cut the loop short.
            yield return new WaitForSeconds(SplatManager.splatGrowthInSeconds);
            _colorUpdated = false;
            while (elapsedTime < 3f && !_colorUpdated)
            {
                elapsedTime += Time.deltaTime;
                // Lerps over 3 seconds. For example, after 1.5 s the mesh is halfway between the
                // fresh colour and the dried colour.
                UpdateMeshColor(Color32.Lerp(startColor, endColor, elapsedTime / 3f));
                yield return null;
            }

        }

        /// <summary>
        /// Walks from (startX,startY) in steps of (goX,goY) until a coordinate leaves [min,max).
        /// Each visited vertex is coloured if a ray from the centre to it hits no Obstacle
        /// collider; otherwise it is made transparent.
        /// </summary>
        private IEnumerator RaycastColors(int startX, int startY, int goX, int goY, int minX, int maxX, int minY, int maxY, int width)
        {
            _runningSweeps++;
            for (int y = startY; y >= minY && y < maxY; y += goY)
            {
                for (int x = startX; x >= minX && x < maxX; x+=goX)
            {
                    int index = y*width+x;
                    if (index < _verts.Length)
                    {
                        // The ray runs from the centre to the vertex's world position, and its
                        // length limits the cast, so colliders beyond the vertex are ignored.
                        Vector2 castDir = transform.TransformPoint(_verts[index]) - transform.position;
                        RaycastHit2D rayHit = Physics2D.Raycast(transform.position,castDir, castDir.magnitude, _mask);

                        if (!rayHit)
                        {
                            _colors[index] = _color;
                        }
                        else
                        {
                            _colors[index] = _clear;
                        }
                    }
                }
                // The mesh is pushed once per row before yielding, which spreads the grid over
                // frames so the splat appears to grow outward.
                _mesh.colors32 = _colors;
                yield return null;
            }
            _runningSweeps--;
            if (_runningSweeps == 0)
            {
                _dryOut = StartCoroutine(ChangeColorOverTime());

            }
        }
    }
}

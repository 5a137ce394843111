/*
 * Builds and runs a looped conveyor belt between two anchors. Connect traces a rounded end around
 * each anchor and joins the two ends with evenly spaced straight points. The loop is fed to a
 * LineRenderer and an EdgeCollider2D, and waypoints are then set. Each frame, Update scrolls the
 * belt texture and carries every blob given to AddBlob toward its next waypoint. Near either
 * release waypoint a blob is handed back to physics and fired outward.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Blobs;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using Assets.Scripts.Groups;
using LevelCreator;
using Assets.Scripts.Managers;

namespace Assets.Scripts.Groups
{
    public class Conveyor : BaseGroup
    {
        public GameObject conveyorRopePrefab;
        public GameObject conveyorPillarPrefab;
        [Tooltip("How fast the conveyor spins, and the amount of force applied to the blob")]
        public float speed;
        public Direction direction;

        [SerializeField] 
        private Material _beltMaterial;

        /// <summary>
        /// Number of points CreateSemiCircle generates for each rounded end of the belt.
        /// </summary>
        private const int _pointsOnCurve = 10;
        [SerializeField] 
        private EdgeCollider2D _collider;
        
        /// <summary>
        /// Blobs currently riding the belt; being a set, adding the same blob twice leaves a single
        /// entry.
        /// </summary>
        private readonly HashSet<BaseBlob> _attachedBlobs = new HashSet<BaseBlob>();
        /// <summary>
        /// Lets the set be changed only after the foreach ends, since a HashSet cannot be modified
        /// while it is enumerated; only the last blob to reach an end in a frame is kept here.
        /// </summary>
        private BaseBlob _blobToRemove;

        /// <summary>
        /// Spacing of the interpolated points on the straight runs; a smaller value adds more
        /// LineRenderer vertices.
        /// </summary>
        public float distanceBetweenPins = 0.1f;

        public Conveyor()
        {
        }

        public override void Start()
        {
            if (Application.isPlaying)
            {
                // Reads the renderer of the first line, so lines must already hold at least one
                // entry when play starts.
                _beltMaterial = lines[0].lineRenderer.material;

                ScaleMaterials();
            }
        }

        public override void ScaleMaterials()
        {
            Vector2 scale = GetMaterialScale(anchors[0].Position, anchors[1].Position);
            scale.x *= 1.7f; // makes the textures tile accordingly
            _beltMaterial.mainTextureScale = scale;
        }

        private void Update()
        {
            // Until a belt material is found, neither the texture nor the attached blobs move.
            if (!_beltMaterial)
            {
                return;
            }

            UpdateConveyorGraphic();

            foreach (BaseBlob blob in _attachedBlobs)
            {
                // Blobs are moved directly instead of by physics, which is why AddBlob makes them
                // kinematic; speed is in units per second.
                blob.transform.position = Vector2.MoveTowards(blob.transform.position,
                    blob.GetNextWaypoint(false), speed * Time.deltaTime);
                blob.transform.rotation = Quaternion.Lerp(blob.transform.rotation, blob.TargetRotation,
                    blob.rotateSpeed * Time.deltaTime);

                // The release points are the fourth waypoint from the start and the fourth from
                // the end. Reaching one within 0.05 fires the blob at half strength along that
                // end's direction.
                if(Vector2.Distance(blob.transform.position, Waypoints[3].point) < 0.05f)
                { 
                    blob.Body.isKinematic = false;
                    blob.Fire(GetFireVector(Direction.Left)*0.5f, _collider);
                    _blobToRemove = blob;
                }
                else if (Vector2.Distance(blob.transform.position, Waypoints[Waypoints.Count - 4].point) < 0.05f)
                {
                    blob.Body.isKinematic = false;
                    blob.Fire(GetFireVector(Direction.Right)*0.5f, _collider);
                    _blobToRemove = blob;
                }
            }

            if (_blobToRemove != null)
            {
                _attachedBlobs.Remove(_blobToRemove);
                _blobToRemove = null;
            }
        }
        
        public void UpdateConveyorGraphic()
        {
            if (!_beltMaterial)
            {
                _beltMaterial = lines[0].lineRenderer.material;
            }

            // Example: speed 2 at 60 frames per second shifts the offset about 0.033 each frame,
            // forward for Right and backward for any other direction.
            if (direction == Direction.Right)
            {
                _beltMaterial.mainTextureOffset = new Vector2(
                    _beltMaterial.mainTextureOffset.x + speed * Time.deltaTime, 0);
            }
            else
            {
                _beltMaterial.mainTextureOffset = new Vector2(
                    _beltMaterial.mainTextureOffset.x - speed * Time.deltaTime, 0);
            }
        }

        private Vector3 GetFireVector(Direction dir)
        {
            // Left points from anchor 1 out past anchor 0; any other value points from the
            // second-last anchor out past the last one, both as unit vectors.
            if (dir == Direction.Left)
            {
                return (anchors[0].transform.position - anchors[1].transform.position).normalized;
            }

            return (anchors[anchors.Count-1].transform.position - anchors[anchors.Count-2].transform.position).normalized;
        }

        /// <summary>
        /// The negated angle from a to b in degrees.
        /// </summary>
        private static float angleBetweenPoints(Vector2 a, Vector2 b)
        {
            // Example: a at (0,0) and b at (1,1) give Atan2(1,1) = 45 degrees, returned as -45.
            float deltaY = b.y - a.y;
            float deltaX = b.x - a.x;

            return -Mathf.Atan2(deltaY, deltaX) * Mathf.Rad2Deg;
        }
        #region LevelCreator methods

        public override void UpdateAnchors()
        {
        }

        public override void Connect(bool isLevel)
        {
            // Connect may run repeatedly, for example every frame from Razor.UpdateWalls, so the
            // previous build is cleared first.
            Clear();

            Vector3 pos = transform.position;
            pos.z = ZIndexManager.GetZIndex(groupType);
            transform.position = pos;

            GameObject conveyorGraphicScale = Instantiate(conveyorRopePrefab);
            if (!isLevel)
            {
                // Only a non-level build is moved to the Conveyor layer; a level build keeps the
                // prefab's layer.
                conveyorGraphicScale.layer = LayerMask.NameToLayer("Conveyor");
            }
            
            var line = new LineRendererExtended();
            line.lineRenderer = conveyorGraphicScale.GetComponent<LineRenderer>();

            // angle between the points
            float angle = angleBetweenPoints(anchors[0].transform.position, anchors[1].transform.position);
            angle = Mathf.Deg2Rad * angle; // convert it to radians

            var semiCircle1 = CreateSemiCircle(anchors[0].transform.position, -0.21f, _pointsOnCurve, angle);
            var semiCircle2 = CreateSemiCircle(anchors[1].transform.position, 0.21f, _pointsOnCurve, angle);

            Vector2 end1 = semiCircle1[semiCircle1.Count-1];
            Vector2 start2 = semiCircle2[0];
            Vector2 end2 = semiCircle2[semiCircle2.Count-1];
            Vector2 start1 = semiCircle1[0];
            
            _collider = conveyorGraphicScale.GetComponent<EdgeCollider2D>();
            // The collider uses only the curve points, taken before the straight pins are added;
            // each straight side is the single segment between one curve's end and the next
            // curve's start.
            List<Vector2> colliderPoints = semiCircle1.Concat(semiCircle2).ToList();
            colliderPoints.Add(colliderPoints[0]); // looping the last one
            _collider.points = colliderPoints.ToArray();

            // count can be fractional: a gap of 1.05 at spacing 0.1 gives 10.5, so i runs 1 to 10
            // and adds points at i / 10.5, never at 0 or 1, because those ends already belong to
            // the curves.
            float count = (Vector2.Distance(end1, start2) / distanceBetweenPins);
            for (int i = 1; i < count; i++)
            {
                semiCircle1.Add(Vector2.Lerp(end1, start2, i / count));
                // The second run goes from the end of the second curve back to the start of the
                // first, so joining the two lists gives one continuous loop.
                semiCircle2.Add(Vector2.Lerp(end2, start1, i / count));
            }

            semiCircle1 = semiCircle1.Concat(semiCircle2).ToList();
            semiCircle1.Add(semiCircle1[0]); // looping the last one
            semiCircle1.Add(semiCircle1[1]); // looping the last one (extra point so it connects properly)

            conveyorGraphicScale.transform.SetParent(contentParent);
            
            line.lineRenderer.SetVertexCount(semiCircle1.Count);

            for (int i = 0; i < semiCircle1.Count; i++)
            {
                AddPosition(line.lineRenderer, semiCircle1, i, semiCircle1[i], Vector3.zero, conveyorGraphicScale.transform); // adds the new calculated points to the linerenderer
            }

            SetWayPoints();

            lines.Add(line);

            if (LevelCreatorManager.Instance != null)
            {
                // Connect picks up the belt material only when a level creator manager exists;
                // otherwise Start supplies it during play.
                _beltMaterial = lines[0].lineRenderer.material;
            }
        }
        #endregion
        #region Conveyor logic

        public void AddBlob(BaseBlob blob)
        {
            // Update turns the body dynamic again when the blob is released.
            _attachedBlobs.Add(blob);
            blob.Body.isKinematic = true;
            blob.Anim.SetHeld(true);
        }

        #endregion
    }
}

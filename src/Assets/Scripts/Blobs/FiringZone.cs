using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using UnityEngine;

namespace Assets.Scripts.Blobs
{
    /// <summary>
    /// The zone around a grabbed blob where pulling back aims it, split by the rope into two
    /// sides, and the trajectory line of the aimed shot.
    /// </summary>
    public class FiringZone : MonoBehaviour
    {
        public static FiringZone Instance;

        public float radius = 3f;
        public LineRenderer trajectory;
        public int maxTrajectoryPoints = 40;
        public float trajectoryStep = 0.05f;

        private Vector2 _centre;
        private Vector2 _orientation;
        private bool _created;

        private void Awake()
        {
            Instance = this;
        }

        public void Create(Vector2 centre, Vector2 orientation, Color color)
        {
            _centre = centre;
            _orientation = orientation;
            _created = true;
        }

        /// <summary>
        /// 1 on the side the rope's normal points to, 2 on the other, -1 outside the zone.
        /// </summary>
        public int PointInsideZone(Vector2 point)
        {
            Vector2 offset = point - _centre;
            if (!_created || offset.magnitude > radius)
            {
                return -1;
            }
            return Vector2.Dot(offset, _orientation) >= 0f ? 1 : 2;
        }

        /// <summary>
        /// The flight of a blob of the given width under gravity, up to the first solid thing it
        /// meets. The recorded guide and the player's aim take the same path, so they compare
        /// point by point.
        /// </summary>
        public Vector3[] GenerateRoughTrajectory(Vector2 start, Vector2 velocity, float width, bool isGuide)
        {
            int mask = LayerMask.GetMask("Obstacle", "Ropes", "DeathObstacle", "Conveyor", "Balloons");
            var startingIn = new HashSet<Collider2D>(Physics2D.OverlapCircleAll(start, width, mask));
            var points = new List<Vector3> { start };
            Vector2 position = start;
            for (int i = 0; i < maxTrajectoryPoints; i++)
            {
                Vector2 next = position + velocity * trajectoryStep + 0.5f * Physics2D.gravity * trajectoryStep * trajectoryStep;
                velocity += Physics2D.gravity * trajectoryStep;
                Vector2 step = next - position;
                RaycastHit2D hit = Physics2D.CircleCastAll(position, width, step.normalized, step.magnitude, mask)
                    .FirstOrDefault(h => !startingIn.Contains(h.collider));
                if (hit)
                {
                    points.Add(hit.centroid);
                    break;
                }
                points.Add(next);
                position = next;
            }
            return points.ToArray();
        }

        public void ShowTrajectory(Vector2 start, Vector2 velocity, float width, BlobColor color)
        {
            Vector3[] points = GenerateRoughTrajectory(start, velocity, width, false);
            trajectory.SetVertexCount(points.Length);
            trajectory.SetPositions(points);
            trajectory.startColor = trajectory.endColor = color.GetColor();
            trajectory.gameObject.SetActive(true);
        }

        public void HideTrajectory()
        {
            if (trajectory)
            {
                trajectory.gameObject.SetActive(false);
            }
        }
    }
}

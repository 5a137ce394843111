using Assets.Scripts.Enums;
using UnityEngine;

namespace Assets.Scripts.Blobs
{
    /// <summary>
    /// Aiming and launching for one blob. The pull-back is clamped to a cone around the side of
    /// the firing zone it is on, and the launch points away from it, stronger the further it is
    /// pulled: (distance - 0.75) * 9.5, held between 3 and 9.5, as the walkthrough playback
    /// computes it.
    /// </summary>
    public class Firing
    {
        public const float MaxAimAngle = 80f;
        private const float MaxButtStretch = 1.5f;

        private readonly BaseBlob _blob;
        private float _maxDistance;

        public Firing(BaseBlob blob)
        {
            _blob = blob;
        }

        public bool CanBeFired { get; set; }
        public bool IsFiring { get; set; }
        public Vector2 FiringVelocity { get; private set; }
        public Vector2 StartFirePosition { get; private set; }
        public Vector2 FireZoneOrientation { get; private set; }

        /// <summary>
        /// No aim within the blob's own radius of where it was grabbed.
        /// </summary>
        public float MinDrawDistance
        {
            get { return _maxDistance; }
        }

        public void SetDistance(float maxDistance)
        {
            _maxDistance = maxDistance;
        }

        public void CreateFiringZone(Vector2 position, Vector2 up, Color color)
        {
            StartFirePosition = position;
            FireZoneOrientation = up.normalized;
            FiringVelocity = Vector2.zero;
            FiringZone.Instance.Create(position, FireZoneOrientation, color);
        }

        /// <summary>
        /// Aims at a pull-back point in the given zone: sets the launch velocity, poses the blob
        /// with its butt stretched toward the pull and draws the trajectory.
        /// </summary>
        public void OnDrag(Vector2 pos, Blob_Animation anim, int zone, float width, Collider2D ropeCollider, BlobColor trajectoryColor)
        {
            Vector2 orientation = zone == 1 ? FireZoneOrientation : -FireZoneOrientation;
            Vector2 clamped = Vector2.zero;
            ClampFiringAngle(StartFirePosition, pos - StartFirePosition, orientation, Vector2.Distance(pos, StartFirePosition), ref clamped);
            FiringVelocity = LaunchVelocity(StartFirePosition, clamped);

            Vector2 pull = clamped - StartFirePosition;
            _blob.OrientFiringPosition(StartFirePosition, orientation, -pull, zone == 1 ? 1 : -1, 0f);
            Vector2 butt = Vector2.ClampMagnitude(_blob.transform.InverseTransformPoint(clamped), MaxButtStretch);
            _blob.ShowButt(true, false, butt);
            anim.ButtOffsetY = -butt.magnitude;
            anim.ShowHands(true);
            anim.SetState(BlobAnimationState.Stretch);
            FiringZone.Instance.ShowTrajectory(StartFirePosition, FiringVelocity, width, trajectoryColor);
        }

        /// <summary>
        /// Keeps the drag within MaxAimAngle of the zone's orientation, at the same distance.
        /// </summary>
        public static void ClampFiringAngle(Vector2 origin, Vector2 dragDirection, Vector2 zoneOrientation, float dragDistance, ref Vector2 clampedPoint)
        {
            Vector2 axis = zoneOrientation.normalized;
            float angle = Mathf.Atan2(axis.x * dragDirection.y - axis.y * dragDirection.x, Vector2.Dot(axis, dragDirection)) * Mathf.Rad2Deg;
            angle = Mathf.Clamp(angle, -MaxAimAngle, MaxAimAngle);
            Vector2 direction = Quaternion.AngleAxis(angle, Vector3.forward) * axis;
            clampedPoint = origin + direction * dragDistance;
        }

        public static Vector2 LaunchVelocity(Vector2 from, Vector2 pullPoint)
        {
            float length = Mathf.Clamp((Vector2.Distance(from, pullPoint) - 0.75f) * 9.5f, 3f, 9.5f);
            return (from - pullPoint).normalized * length;
        }
    }
}

using Assets.Scripts.Managers;
using LevelCreator;
using UnityEngine;

namespace Assets.Scripts.Items.Obstacles
{
    /// <summary>
    /// A spinning blade. A smooth blade spins all the time; a triggered one (rotationPerFire
    /// above 0, in turns) spins that much further each time a blob is fired.
    /// </summary>
    public class Spike : BaseItem
    {
        [SaveLC]
        public float rotationPerFire;
        public Transform rotationParent;

        [SaveLC]
        public float rotationsPerSecond = 0.5f;
        [SaveLC]
        public bool rotateClockwise = true;

        public float RotationsPerSecond
        {
            get { return rotationsPerSecond; }
            set { rotationsPerSecond = value; }
        }

        public bool RotateClockwise
        {
            get { return rotateClockwise; }
            set { rotateClockwise = value; }
        }

        /// <summary>
        /// Degrees still to turn.
        /// </summary>
        public float TotalRotation { get; set; }

        protected bool IsTriggered
        {
            get { return rotationPerFire > 0f; }
        }

        public override void Start()
        {
            if (IsTriggered)
            {
                Manager.Events.OnBlobFiredEvent += AddRotationAmount;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (Manager.IsReady && Manager.Events)
            {
                Manager.Events.OnBlobFiredEvent -= AddRotationAmount;
            }
        }

        protected virtual void Update()
        {
            if (!activated)
            {
                return;
            }
            if (!IsTriggered)
            {
                TotalRotation = 360f;
            }
            UpdateRotation();
        }

        /// <summary>
        /// One frame of spin, taken off TotalRotation.
        /// </summary>
        public void UpdateRotation()
        {
            float step = Mathf.Min(TotalRotation, RotationsPerSecond * 360f * Time.ObstacleDeltaTime);
            if (step <= 0f)
            {
                return;
            }
            rotationParent.Rotate(0f, 0f, RotateClockwise ? -step : step);
            TotalRotation -= step;
        }

        public void AddRotationAmount()
        {
            TotalRotation += rotationPerFire * 360f;
        }
    }
}

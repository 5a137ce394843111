using Assets.Scripts.Enums;
using Assets.Scripts.Groups;
using LevelCreator;
using UnityEngine;

namespace Assets.Scripts.Items.Obstacles
{
    /// <summary>
    /// A saw blade that runs along a path from one of its anchors, turning back at the ends of
    /// an open path. It moves while it spins: always for a smooth saw, after each fire for a
    /// triggered one.
    /// </summary>
    public class Saw : Spike
    {
        public BaseGroup trackToFollow;
        public int trackStartIndex;
        public Direction movingInDirection = Direction.Left;
        public float moveSpeed = 2f;

        private int _targetIndex = -1;

        protected override void Update()
        {
            bool spinning = activated && (!IsTriggered || TotalRotation > 0f);
            base.Update();
            // It travels only in play: in the level creator it stays where it is placed.
            if (spinning && trackToFollow && trackToFollow.anchors.Count > 1 && !LevelCreatorManager.Instance)
            {
                Move();
            }
        }

        private void Move()
        {
            int count = trackToFollow.anchors.Count;
            if (_targetIndex < 0)
            {
                _targetIndex = Mathf.Clamp(trackStartIndex, 0, count - 1);
            }
            Vector3 target = trackToFollow.anchors[_targetIndex].transform.position;
            target.z = transform.position.z;
            transform.position = Vector3.MoveTowards(transform.position, target, moveSpeed * Time.ObstacleDeltaTime);
            if (transform.position != target)
            {
                return;
            }
            int step = movingInDirection == Direction.Left ? 1 : -1;
            int next = _targetIndex + step;
            if (next < 0 || next >= count)
            {
                if (trackToFollow.closed)
                {
                    next = (next + count) % count;
                }
                else
                {
                    movingInDirection = movingInDirection == Direction.Left ? Direction.Right : Direction.Left;
                    next = _targetIndex - step;
                }
            }
            _targetIndex = next;
        }
    }
}

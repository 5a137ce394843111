/*
 * Moves a group of balloons hung from a hovering Rigidbody2D in answer to a sponge: a water blob
 * on the sponge sends the group back to its starting height, any other color lowers it by
 * _dropPerHit. Both go through one Move coroutine that drives the body's vertical velocity until
 * the target height is passed, and a new move stops the running one. Balloons push the body
 * through AddForce and pass their non-blob collisions to OnCollisionEnter2D, while FixedUpdate
 * adds a small bob.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts.Items
{
    public class BalloonGroup : BaseItem, IManageZIndex
    {
        public Balloon[] balloons;
        [SerializeField] private Transform _hoverParent;
        public Rigidbody2D hoverBody;

        [Header("Switch")]
        [SerializeField] private Sponge _spongeTrigger;
        private Vector3 _startPosition;
        private Vector3 _targetPosition;

        [Header("Movement/Animation")]
        [SerializeField] private float _dropPerHit = 2f;
        private float _dropSpeed = 1.2f;
        private float _hoverAmount = 0.02f;
        private List<Collider2D> _cols = new List<Collider2D>();
        private Coroutine _moveRoutine;

        void OnEnable()
        {
            // Removed again in OnDisable, so a disabled group ignores sponge hits.
            _spongeTrigger.OnSpongeHit += SpongeHitByBlob;
        }

        void OnDisable()
        {
            _spongeTrigger.OnSpongeHit -= SpongeHitByBlob;
        }

        public void ManageZIndex()
        {
            SetZIndex(ObjectName.Balloons);
        }
        void Start()
        {
            _startPosition = transform.position;
            // The group sits at z -9, and the steps below copy that depth to each balloon and to
            // the sponge.
            _startPosition.z = -9f;
            transform.position = _startPosition;

            foreach (var balloon in balloons)
            {
                foreach (var innerBalloon in balloons)
                {
                    // Two balloons pass through each other when either has ignoreOthers; otherwise
                    // the false argument turns their collision back on.
                    Physics2D.IgnoreCollision(balloon.balloonCollider, innerBalloon.balloonCollider, balloon.ignoreOthers || innerBalloon.ignoreOthers);
                }
                _cols.Add(balloon.balloonCollider);
                var balPos = balloon.transform.position;
                balPos.z = transform.position.z;
                balloon.transform.position = balPos;
            }
            // _cols ends with every balloon collider plus the group's own, the set a non-blob
            // collider is told to ignore.
            _cols.Add(GetComponent<Collider2D>());

            var spongePos = _spongeTrigger.transform.position;
            spongePos.z = transform.position.z;
            _spongeTrigger.transform.position = spongePos;
            
            
        }

        public void AddForce(Vector2 newForce)
        {
            // The body is dynamic for 2 seconds so the push takes effect, then ResetBody makes it
            // kinematic again. Each call puts off the reset from an earlier push.
            hoverBody.isKinematic = false;
            hoverBody.AddForce(newForce);
            CancelInvoke("ResetBody");
            Invoke("ResetBody", 2f);
        }

        void ResetBody()
        {
            hoverBody.isKinematic = true;
        }

        public override void OnCollisionEnter2D(Collision2D collision)
        {
            base.OnCollisionEnter2D(collision);
            if (collision.gameObject.layer != LayerMask.NameToLayer("Blobs"))
            {
                foreach (var col in _cols)
                {
                    // From now on this collider passes through all balloons and the group;
                    // blob-layer hits skip this, so blobs keep colliding.
                    Physics2D.IgnoreCollision(collision.collider, col);
                }
            }
        }

        void FixedUpdate()
        {
            // Adds at most 0.005 units (0.02 × 0.25) per physics step along the sine of level
            // time, so the height swings as the running sum of that sine.
            hoverBody.position += new Vector2(0f, _hoverAmount * Mathf.Sin(Manager.LevelManager.TimeInLevel) * 0.25f );   
        }

        void SpongeHitByBlob(BlobColor blobColor, Vector2 direction)
        {
            if (blobColor == BlobColor.Water)
                Reset();
            else
                FindDrop(_dropPerHit);
        }

        void FindDrop(float distance)
        {
            if (_moveRoutine != null)
                StopCoroutine(_moveRoutine);
            _targetPosition = transform.position;
            // Measured from the current height, so a hit during a drop goes a further _dropPerHit
            // below where the group is then.
            _targetPosition.y -= distance;
            _moveRoutine = StartCoroutine(Move());
        }

        void Reset()
        {
            if (_moveRoutine != null)
                StopCoroutine(_moveRoutine);
            // Keeps the current x so only the height returns to the start.
            _startPosition.x = transform.position.x;
            _targetPosition = _startPosition;
            _moveRoutine = StartCoroutine(Move());
        }

        IEnumerator Move()
        {

            // The direction is chosen once; at 1.2 units per second a 2-unit drop takes about 1.7
            // s, and the last step may pass the target before vertical velocity is zeroed.
            if (transform.position.y < _targetPosition.y)
            {
                while (transform.position.y < _targetPosition.y)
                {
                    hoverBody.velocity = new Vector2(hoverBody.velocity.x, _dropSpeed);
                    yield return new WaitForFixedUpdate();
                }
            }
            else
            {
                while (transform.position.y > _targetPosition.y)
                {
                    hoverBody.velocity = new Vector2(hoverBody.velocity.x, -_dropSpeed);
                    yield return new WaitForFixedUpdate();
                }
            }

            hoverBody.velocity = new Vector2(hoverBody.velocity.x, 0f);
        }
    }
}

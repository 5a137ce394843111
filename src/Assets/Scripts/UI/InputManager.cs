/*
 * Turns pointer swipes into camera moves and drives the main orthographic camera's position and
 * zoom. OnPointerDown records a start point, and OnDrag, once the pointer has travelled past
 * swipeThreshold on one axis, asks the AreaController for a position and passes it to
 * MoveToPosition. MoveToPosition, SetFollowing and ResetPosition each set targetPosition and
 * _targetSize, stop any running coroutine and start MoveToTarget again, so only one camera
 * animation runs at a time. While following, moves are clamped so the view stays inside the bounds
 * given to SetBounds, and savedPosition keeps the pre-follow target that ResetPosition returns to.
 */
using Assets.Scripts.Enums;
using Assets.Scripts.Managers;
using LevelCreator;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI
{
    public class InputManager : MonoBehaviour, IDragHandler, IPointerDownHandler
    {
        public delegate void MovementFinished();

        public MovementFinished OnMoveFinished;
        public float swipeThreshold = 150f;

        public Vector2 cameraShake;

        private Vector2 _bounds0;
        private Vector2 _bounds1;
        private float _cameraSize;

        private bool _isDragging = false;

        private Vector2 _relativeBounds0;
        private Vector2 _relativeBounds1;
        private bool _scaleChanged;
        private float _slowDownSize = 5;
        private Vector2 _startDragPosition;
        private float _targetSize;
        private bool _updateFollow;
        private bool _useBounds;
        private Camera gameCamera;
        private bool isMoving = false;
        private bool isLevelCreator;

        private Transform objectToFollow;
        private Vector3 savedPosition;
        private Vector3 targetPosition;
        private AreaController areaController;
        /// <summary>
        /// Looks up the AreaController lazily and caches it; while none exists the scene is
        /// searched again on each access.
        /// </summary>
        public AreaController Controller
        {
            get
            {
                if (!areaController)
                {
                    areaController = FindObjectOfType<AreaController>();
                }
                return areaController;
            }
        }

        public bool ScaleChanged { get { return _scaleChanged; } }

        public float shakeTime = 1f;

        void Start()
        {
            // Decided once at start, so swipes stay disabled for the whole lifetime of this
            // component when a level creator is present.
            isLevelCreator = (LevelCreatorManager.Instance != null);

            // Set camera
            gameCamera = Camera.main;
            // The starting size is kept as _cameraSize, the size ResetPosition zooms back to.
            _targetSize = _cameraSize = gameCamera.orthographicSize;

            // Set Camera position
            savedPosition =
                targetPosition = gameCamera.transform.position;
        }
        /// <summary>
        /// A swipe moves the camera the opposite way to the finger, so content seems to be dragged
        /// along. For example, a start x of 500 and a current x of 300 gives dx 200 &gt; 150, and
        /// since the start is larger it moves in Direction.Right.
        /// </summary>
        public void OnDrag(PointerEventData data)
        {
            if (_isDragging)
            {
                // Get the difference
                var dx = Mathf.Abs(_startDragPosition.x - data.position.x);
                var dy = Mathf.Abs(_startDragPosition.y - data.position.y);

                // The x axis is tested first, so a diagonal drag past the threshold on both axes
                // counts as horizontal.
                if (dx > swipeThreshold)
                {
                    if (_startDragPosition.x > data.position.x)
                    {
                        // Drag Left
                        MoveToPosition(Controller.MoveInDirection(Direction.Right), false);
                    }
                    else
                    {
                        // Drag Right
                        MoveToPosition(Controller.MoveInDirection(Direction.Left), false);
                    }
                    // Clearing the flag ends this swipe, so further drag events do nothing until
                    // the next press.
                    _isDragging = false;
                }
                else if (dy > swipeThreshold)
                {
                    if (_startDragPosition.y > data.position.y)
                    {
                        // Drag Down
                        MoveToPosition(Controller.MoveInDirection(Direction.Up), false);
                    }
                    else
                    {
                        // Drag Up
                        MoveToPosition(Controller.MoveInDirection(Direction.Down), false);
                    }
                    _isDragging = false;
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (Manager.Playback.playingWalkthrough || isLevelCreator)
                return;

            // Each press starts a new swipe, so a press too short to swipe leaves no start point
            // behind.
            _isDragging = true;
            _startDragPosition = eventData.position;
        }

        public void MoveToPosition(Vector3 pos, bool overridePlayer = false)
        {
            // A swipe during a move is dropped; only overridePlayer cuts in. isMoving is cleared
            // only when MoveToTarget completes or an instant ResetPosition stops it, so a coroutine
            // stopped by SetFollowing or a gradual ResetPosition leaves it set.
            if (isMoving && !overridePlayer) return;
            isMoving = true;
            // Keep the x,y
            targetPosition = pos;
            // keep rest same
            targetPosition.z = gameCamera.transform.position.z;
            _useBounds = false;

            StopAllCoroutines();
            StartCoroutine(MoveToTarget());
        }

        public void SetFollowing(GameObject follow, bool shouldUpdate = false)
        {
            var area = follow.GetComponentInParent<Area>();
            if (area && area.id != Controller.currentSelectedArea.id)
            {
                var pos = Controller.MoveToArea(area.id);
                // The camera jumps straight to the new area with no animation before the follow
                // zoom begins.
                pos.z = -10;
                gameCamera.transform.position = pos;
            }
            _useBounds = true;
            // The target in effect before following is saved so ResetPosition can return the
            // camera there.
            savedPosition = targetPosition;
            objectToFollow = follow.transform;
            targetPosition = objectToFollow.transform.position;
            targetPosition.z = -10;
            // Following zooms to the fixed _slowDownSize of 5 rather than keeping the current
            // size.
            _targetSize = _slowDownSize;
            _scaleChanged = true;
            _updateFollow = shouldUpdate;

            StopAllCoroutines();
            StartCoroutine(MoveToTarget());
        }

        /// <summary>
        /// Sets the camera back to its original size & position
        /// </summary>
        /// <param name="isInstant">Should this move slowly or instantly</param>
        public void ResetPosition(bool isInstant)
        {
            objectToFollow = null;
            targetPosition = savedPosition;
            _targetSize = _cameraSize;
            _scaleChanged = true;
            _updateFollow = false;

            // Any running MoveToTarget is stopped, so it cannot write the camera on later frames
            // after an instant reset.
            StopAllCoroutines();
            if (isInstant)
            {
                isMoving = false;
                gameCamera.transform.position = targetPosition;
                gameCamera.orthographicSize = _cameraSize;
            }
            else
            {
                StartCoroutine(MoveToTarget());
            }
        }

        private void UpdateFollowing()
        {
            targetPosition = objectToFollow.transform.position;
            targetPosition.z = -10;
        }

        /// <summary>
        /// Advances amount by unscaled time, so the animation takes about one second even when
        /// Time.timeScale is changed. With _updateFollow set the loop never ends, and because Lerp
        /// clamps t to 1 the camera then sits on the moving target each frame.
        /// </summary>
        private IEnumerator MoveToTarget()
        {
            var amount = 0f;
            var begPos = gameCamera.transform.position;

            var begScale = gameCamera.orthographicSize;

            // Move to position until complete
            while (amount < 1 || _updateFollow)
            {
                if (_updateFollow)
                    UpdateFollowing();

                amount += Time.unscaledDeltaTime;
                gameCamera.orthographicSize = Mathf.Lerp(begScale, _targetSize, amount);
                // The position is clamped again after lerping because the zoom changes during the
                // move, which also changes the allowed area.
                gameCamera.transform.position = Vector3.Lerp(begPos, GetRelativePosition(targetPosition), amount);
                gameCamera.transform.position = GetRelativePosition(gameCamera.transform.position);

                yield return null;
            }
            // Reached only when the move finishes naturally; a coroutine stopped by another call
            // never raises OnMoveFinished.
            isMoving = false;
            _scaleChanged = false;
            if (OnMoveFinished != null) OnMoveFinished();
        }

        /// <summary>
        /// Only the x and y extents are kept; the z extent of the bounds is ignored.
        /// </summary>
        public void SetBounds(Bounds newBounds)
        {
            _bounds0 = new Vector2(newBounds.min.x, newBounds.min.y);
            _bounds1 = new Vector2(newBounds.max.x, newBounds.max.y);
        }

        private Vector3 GetRelativePosition(Vector3 vectorToClamp)
        {
            Vector3 newPos;

            // Clamp the position so we don't see past the bounds.
            if (_useBounds)
            {
                // The relative bounds are recomputed on every call because they depend on the
                // current orthographicSize, which changes while zooming.
                SetRelativeBounds();
                newPos.x = Mathf.Clamp(vectorToClamp.x, _relativeBounds0.x, _relativeBounds1.x);
                newPos.y = Mathf.Clamp(vectorToClamp.y, _relativeBounds0.y, _relativeBounds1.y);
            }
            else
            {
                newPos = vectorToClamp;
            }

            newPos.z = vectorToClamp.z;

            return newPos;
        }

        /// <summary>
        /// Shrinks the bounds by the camera's half extents so the view edge, not its centre, stops
        /// at the bounds. For example, with bounds x from 0 to 20, size 5 and aspect 1.6 the half
        /// width is 8, so the centre is kept between 8 and 12.
        /// </summary>
        private void SetRelativeBounds()
        {
            // Clamp Bounds
            //Bottom Left
            _relativeBounds0 = new Vector2{ x= _bounds0.x + gameCamera.orthographicSize * gameCamera.aspect, y = _bounds0.y + gameCamera.orthographicSize };
            //Top Right
            _relativeBounds1 = new Vector2{ x= _bounds1.x - gameCamera.orthographicSize * gameCamera.aspect, y = _bounds1.y - gameCamera.orthographicSize };
        }
    }
}

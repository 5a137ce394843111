/*
 * An arrow inside an Area that points in one Direction. In play it moves the camera or input to
 * the neighbouring area, and it hides itself when no neighbour exists. In the level creator,
 * detected once in Awake, clicking an arrow with no neighbour first serializes the level and
 * copies the current area in that direction. It then moves and changes to the area there.
 * Pointer-down and drag are passed to the main input manager only outside the creator, so swipes
 * that start on the arrow still reach it.
 */
namespace Assets.Scripts.UI
{

    using Enums;

    using LevelCreator;

    using Managers;

    using UnityEngine;
    using UnityEngine.EventSystems;

    public class NavArrow : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IDragHandler
    {
        public Direction direction;
        public SpriteRenderer spriteRenderer;

        private Area _localArea;
        private bool _isLevelCreator;
        private Color _disabledColor = new Color(1f, 1f, 1f, 0.25f);

        /// <summary>
        /// Looks up the parent Area lazily on first read. A neighbour counts as present if the
        /// linked Area reference is set or the stored id is non-zero. For example, leftDirection
        /// null and leftId 5 gives true.
        /// </summary>
        private bool AreaExistsInDirection
        {
            get
            {
                if (!_localArea)
                {
                    _localArea = this.gameObject.GetComponentInParent<Area>();
                }

                if (this.AreaInDirection != null)
                {
                    return true;
                }

                switch (this.direction)
                {
                    case Direction.Left:
                        return _localArea.leftId != 0;
                    case Direction.Right:
                        return _localArea.rightId != 0;
                    case Direction.Up:
                        return _localArea.upId != 0;
                    case Direction.Down:
                        return _localArea.downId != 0;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Reads _localArea without looking it up, so it depends on AreaExistsInDirection having
        /// filled it in.
        /// </summary>
        private Area AreaInDirection
        {
            get
            {
                switch (this.direction)
                {
                    case Direction.Left:
                        return _localArea.leftDirection;
                    case Direction.Right:
                        return _localArea.rightDirection;
                    case Direction.Up:
                        return _localArea.upDirection;
                    case Direction.Down:
                        return _localArea.downDirection;
                    default:
                        return null;
                }
            }
        }

        private void Awake()
        {
            // Decided once, so the arrow keeps creator or play behaviour for its whole lifetime.
            _isLevelCreator = LevelCreatorManager.Instance != null;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_isLevelCreator)
            {
                return;
            }

            Manager.InputManager.OnDrag(eventData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
        }

        public void OnClick()
        {
            // Clicks are ignored while a walkthrough is playing back.
            if (Manager.Playback.playingWalkthrough)
            {
                return;
            }

            if (_isLevelCreator)
            {
                if (!AreaExistsInDirection)
                {
                    // The level is serialized, the area copied, and the arrow refreshed now that
                    // this direction has a neighbour, all before the move below.
                    LevelSerializer.Instance.Serialize(true);
                    LevelCreatorManager.CopyAreaInDirection(direction, _localArea);
                    UpdateArrow();
                }

                LevelCreatorManager.inputManager.MoveToPosition(Manager.InputManager.Controller.MoveInDirection(direction), false);
                LevelCreatorManager.Instance.ChangeArea(AreaInDirection);
            }
            else
            {
                Manager.InputManager.MoveToPosition(Manager.InputManager.Controller.MoveInDirection(direction), false);
            }           
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_isLevelCreator)
            {
                return;
            }

            Manager.InputManager.OnPointerDown(eventData);
        }

        public void UpdateArrow()
        {
            if (_isLevelCreator)
            {
                // In the creator, a missing neighbour shows as white at 25% alpha instead of being
                // hidden.
                spriteRenderer.color = AreaExistsInDirection ? Color.white : _disabledColor;
                if (!AreaExistsInDirection)
                {
                    // An arrow without a neighbour stays visible (faded) only while another area
                    // fits within the creator's maximum.
                    gameObject.SetActive(FindObjectOfType<AreaController>().areas.Count < LevelCreatorManager._maxAreas);
                }
            }
            else
            {
                // In play, an arrow with no neighbour is hidden entirely.
                this.gameObject.SetActive(AreaExistsInDirection);
            }
        }
    }
}

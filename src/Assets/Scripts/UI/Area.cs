namespace Assets.Scripts.UI
{
    using Enums;
    using UnityEngine;

    /// <summary>
    /// One screen of a level. Its neighbours are known by id (0 for none) and by object; its
    /// background follows the level's area type.
    /// </summary>
    public class Area : MonoBehaviour
    {
        public int id;
        public int leftId;
        public int rightId;
        public int upId;
        public int downId;
        public Area leftDirection;
        public Area rightDirection;
        public Area upDirection;
        public Area downDirection;

        public SpriteRenderer background;
        public Sprite[] backgrounds;

        /// <summary>
        /// The neighbour in a direction, by its link or else by its id.
        /// </summary>
        public Area Neighbour(AreaController controller, Direction direction)
        {
            Area linked;
            int neighbourId;
            switch (direction)
            {
                case Direction.Left: linked = leftDirection; neighbourId = leftId; break;
                case Direction.Right: linked = rightDirection; neighbourId = rightId; break;
                case Direction.Up: linked = upDirection; neighbourId = upId; break;
                default: linked = downDirection; neighbourId = downId; break;
            }
            return linked ? linked : (neighbourId != 0 ? controller.areas.Find(a => a.id == neighbourId) : null);
        }

        public void UpdateSprites()
        {
            AreaController controller = GetComponentInParent<AreaController>() ?? FindObjectOfType<AreaController>();
            if (background && backgrounds != null && (int)controller.areaType < backgrounds.Length)
            {
                background.sprite = backgrounds[(int)controller.areaType];
            }
        }
    }
}

namespace Assets.Scripts.UI
{
    using System.Collections.Generic;
    using Enums;
    using Managers;
    using UnityEngine;

    /// <summary>
    /// The level's areas and the camera moves between them: each move selects the target area,
    /// bounds the camera to it, and answers the camera position to move to.
    /// </summary>
    public class AreaController : MonoBehaviour
    {
        public List<Area> areas = new List<Area>();
        public Area currentSelectedArea;
        public AreaTypes areaType;
        public GameObject[] specialObjects;

        /// <summary>
        /// The size of one area, for the camera's bounds.
        /// </summary>
        public Vector2 areaSize = new Vector2(19.2f, 10.8f);

        private void Start()
        {
            if (!currentSelectedArea && areas.Count > 0)
            {
                currentSelectedArea = areas[0];
            }
            if (currentSelectedArea)
            {
                Select(currentSelectedArea);
            }
        }

        private Vector3 Select(Area area)
        {
            currentSelectedArea = area;
            if (Manager.InputManager)
            {
                Manager.InputManager.SetBounds(new Bounds(area.transform.position, areaSize));
            }
            foreach (NavArrow arrow in FindObjectsOfType<NavArrow>())
            {
                arrow.UpdateArrow();
            }
            return area.transform.position;
        }

        /// <summary>
        /// Moves to the neighbour in a direction; without one, the camera stays on the current
        /// area.
        /// </summary>
        public Vector3 MoveInDirection(Direction direction)
        {
            Area next = currentSelectedArea.Neighbour(this, direction);
            if (next)
            {
                if (Walkthrough.WalkthroughRecorder.Recorder)
                {
                    Walkthrough.WalkthroughRecorder.Recorder.ReportAreaSwap(next.id);
                }
                return Select(next);
            }
            return currentSelectedArea.transform.position;
        }

        public Vector3 MoveToArea(int areaId)
        {
            Area area = areas.Find(a => a.id == areaId);
            return area ? Select(area) : currentSelectedArea.transform.position;
        }

        /// <summary>
        /// Shows the special objects of the current area type only.
        /// </summary>
        public void UpdateSpecial()
        {
            for (int i = 0; i < specialObjects.Length; i++)
            {
                specialObjects[i].SetActive(i == (int)areaType);
            }
        }
    }
}

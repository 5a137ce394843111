/*
 * A serializable path point with an end flag. Equality compares only x and y, using Unity's
 * approximate Vector2 equality, and ignores both z and isEnd.
 */
using UnityEngine;

namespace Assets.Scripts.Components
{
	[System.Serializable]
	public class Waypoint
	{
		public Vector3 point;
		public bool isEnd;

		public Waypoint(Vector2 waypoint)
		{
			point = waypoint;
		}

		public Waypoint(Vector2 waypoint, bool isEnd)
		{
			point = waypoint;
			this.isEnd = isEnd;
		}

		/// <summary>
		/// List IndexOf uses this override, which lets Waypoints find a newly built Waypoint in a
		/// group's list.
		/// </summary>
		public override bool Equals(object obj)
		{
			Waypoint item = obj as Waypoint;
			return (Vector2) item.point == (Vector2) point;
		}
	}
}

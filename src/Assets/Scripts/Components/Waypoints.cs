/*
 * Tracks a position in a group's list of waypoints. SetWaypoints takes the list and picks a
 * starting index: given directly, from an end point of the rope's edge collider, or as the
 * waypoint nearest the transform. GetNextWaypoint steps the index once the transform is within
 * 0.01 units of the current point or when forced. Left moves up the list and other directions move
 * down. At either end the index wraps if shouldLoop is set, and otherwise the call returns null.
 * Overloads taking targetRotation also aim it at the current waypoint.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Enums;
using Assets.Scripts.Groups;
using UnityEngine;

namespace Assets.Scripts.Components
{
	public class Waypoints
	{
		public int CurrentWaypointIndex
		{
			get { return _currentWaypointIndex; }
			set { _currentWaypointIndex = value; }
		}

		private int _currentWaypointIndex;
		private List<Waypoint> _waypoints;

		public void SetWaypoints(BaseGroup group, Direction movementDirection, int currentIndex)
		{
			_waypoints = group.Waypoints;

			if (movementDirection == Direction.Left)
			{
				// The given index is used as it stands for either direction.
				_currentWaypointIndex = currentIndex;
			}
			else
			{
				_currentWaypointIndex = currentIndex;
			}
		}

		public void SetWaypoints(Collider2D ropeHit, BaseGroup ropeGroup, Direction movementDirection,
			Transform transform, bool useClosestDistance = false)
		{
			_waypoints = ropeGroup.Waypoints;

			Waypoint closestWaypoint;

			if (!useClosestDistance)
			{
				if (movementDirection == Direction.Left)
				{
					// Moving left so we need the next waypoing which is the destination
					closestWaypoint =
						new Waypoint(
							ropeHit.transform.TransformPoint(
								((EdgeCollider2D)ropeHit).points.Last()));
				}
				else
				{
					// For any direction other than Left, the start is the edge collider's first
					// point, converted to world space.
					closestWaypoint = new Waypoint(
						ropeHit.transform.TransformPoint(((EdgeCollider2D)ropeHit).points[0]));
				}
			}
			else
			{
				// Find the closest waypoint
				closestWaypoint = ropeGroup.Waypoints[0];
				// Distances are measured in x and y only. The strict comparison keeps the earliest
				// waypoint when two are equally close.
				foreach (var waypoint in ropeGroup.Waypoints)
				{
					if (Vector2.Distance(waypoint.point, transform.position) <
					    Vector2.Distance(closestWaypoint.point, transform.position))
					{
						closestWaypoint = waypoint;
					}
				}
			}

			// The new Waypoint is found through Waypoint.Equals, which matches x and y. If no list
			// point matches, the index becomes -1.
			_currentWaypointIndex = _waypoints.IndexOf(closestWaypoint);
		}

		public void SetWaypoints(Collider2D ropeHit, BaseGroup ropeGroup, Direction movementDirection,
			Transform transform, ref Quaternion targetRotation, bool useClosestDistance = false)
		{
			SetWaypoints(ropeHit, ropeGroup, movementDirection, transform, useClosestDistance);
			SetTargetRotation(transform, ref targetRotation);
		}


		public Waypoint GetNextWaypoint(Transform transform, Direction movementDirection,
			bool shouldLoop, bool isStart = false, bool force = false)
		{
			if (isStart)
			{
				// On start the current waypoint is returned without the arrival check or a step.
				return _waypoints[_currentWaypointIndex];
			}
			float distance = Vector2.Distance(transform.position, _waypoints[_currentWaypointIndex].point);
			// force steps the index even when the transform has not reached the current point.
			if (force || distance < 0.01f)
			{
				if (movementDirection == Direction.Left)
				{
					_currentWaypointIndex++;
				}
				else
				{
					_currentWaypointIndex--;
				}

				// Example with 4 waypoints: Left from index 3 gives 4, which wraps to 0 or returns
				// null. Right from index 0 gives -1, which wraps to 3 or returns null.
				if (_currentWaypointIndex < 0 || _currentWaypointIndex == _waypoints.Count)
				{
					if (shouldLoop)
					{
						if (movementDirection == Direction.Left)
						{
							_currentWaypointIndex = 0;
						}
						else
						{
							_currentWaypointIndex = _waypoints.Count - 1;
						}
					}
					else
					{
						return null;
					}
				}
			}

			return _waypoints[_currentWaypointIndex];
		}

		public Waypoint GetNextWaypoint(Transform transform, Direction movementDirection,
			ref Quaternion targetRotation,
			bool shouldLoop, bool force)
		{
			Waypoint waypoint = GetNextWaypoint(transform, movementDirection, shouldLoop,false,force);
			if (waypoint != null)
			{
				SetTargetRotation(transform, ref targetRotation);
			}

			return waypoint;
		}

		/// <summary>
		/// Steps one place in the travel direction, as GetNextWaypoint does, but without wrapping
		/// at either end.
		/// </summary>
		public void UpdateWaypoint(Direction movementDirection)
		{
			// Start from the waypoint we grabbed on to
			if (movementDirection == Direction.Left)
			{
				_currentWaypointIndex++;
			}
			else
			{
				_currentWaypointIndex--;
			}
		}

		private void SetTargetRotation(Transform transform, ref Quaternion targetRotation)
		{
			// LookRotation with the 2D direction as its up vector turns the up axis toward the
			// waypoint.
			targetRotation = Quaternion.LookRotation(transform.forward, (Vector2) _waypoints[_currentWaypointIndex].point - (Vector2) transform.position);
			// Only a z rotation is kept, shifted by 90 degrees. Example, with forward along +z: a
			// waypoint straight to the right gives z 270, which becomes 0.
			targetRotation = Quaternion.Euler(0, 0, targetRotation.eulerAngles.z + 90);
		}
	}
}

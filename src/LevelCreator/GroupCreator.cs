using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Groups;
using Assets.Scripts.Helpers;
using Assets.Scripts.Items;
using Assets.Scripts.Items.Obstacles;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LevelCreator
{

	/// <summary>
	/// Editor wrapper around a BaseGroup track that tracks its attached blobs and saws, its anchor
	/// handles, and which path ends are open.
	/// </summary>
	public class GroupCreator : CreatorUndoObject
	{
		private BaseGroup _baseGroup;
		private Conveyor _conveyor;
		public List<BaseObject> attachedObjects = new List<BaseObject>();
		private string moveAnchorPrefab = "LevelCreator/MoveAnchor";
		public bool isConveyor;
		private bool _pathClosedRight = true;
		private bool _pathClosedLeft = true;

		#region Properties
		public bool IsClosed
		{
			get { return _baseGroup.closed; }
			set 
			{
				// Redraws and re-snaps attached objects; closing a loop also closes both path
				// ends.
				_baseGroup.closed = value;
				UpdateGroup(true);
				LevelCreatorManager.Instance.groupUI.UpdateGroupButtons();
				if (value)
				{
					PathClosedLeft = true;
					PathClosedRight = true;
				}
			}
		}

        public int AnchorCount
        {
            get { return _baseGroup.anchors.Count; }    
        }

		public BaseGroup BaseGroup
		{
			get { return _baseGroup; }
			set { _baseGroup = value; }
		}

		public bool PathClosedRight
		{
			get { return _pathClosedRight; }
			set
			{
				_pathClosedRight = value;
				if (_baseGroup.groupType == GroupType.Path)
				{
					UpdateAnchorTypes();
					LevelCreatorManager.Instance.groupUI.UpdateGroupButtons();
				}
			}
		}

		public bool PathClosedLeft
		{
			get { return _pathClosedLeft; }
			set
			{
				_pathClosedLeft = value;
				if (_baseGroup.groupType == GroupType.Path)
				{
					UpdateAnchorTypes();
					LevelCreatorManager.Instance.groupUI.UpdateGroupButtons();
				}
			}
		}
		#endregion
		#region Monobehaviour
		void Update()
		{
			if (isConveyor)
			{
				_conveyor.UpdateConveyorGraphic();
			}
		}
		#endregion

		public void Init(BaseGroup bg)
		{
			_baseGroup = bg;
			// Caches the Conveyor so Update can redraw it each frame.
			isConveyor = ((_conveyor = bg.GetComponent<Conveyor>()) != null);

			UpdateGroup();
		}

		/// <summary>
		/// Reads the data from the base group for UI changes
		/// </summary>
		public void UpdateGroupData()
		{
			// Path ends are closed when their end anchors cannot be fallen off. The right end is
			// read first, as the left setter rewrites both ends.
			bool closedRight = !_baseGroup.anchors[_baseGroup.anchors.Count - 1].canFallOff;
			PathClosedLeft = !_baseGroup.anchors[0].canFallOff;
			PathClosedRight = closedRight;
		}

		/// <summary>
		/// Updates the track with newly added objects, or used to visually preview
		/// </summary>
		/// <param name="updateAttached">Should we update the blobs/saws attached to the track</param>
		public void UpdateGroup(bool updateAttached = false)
		{
			//Method to redraw the line
			_baseGroup.Connect(false);
			_baseGroup.ScaleMaterials();

			if (updateAttached)
			{
				//Refresh each attached BaseObj
				foreach (var bo in attachedObjects)
				{
					if (!bo)
						continue;
					UpdatePosition(bo);
				}
			}
		}

		#region Anchors

		/// <summary>
		/// Show anchors for the group - Also adds handles for movement
		/// </summary>
		public void ShowHandles()
		{
			foreach(var anchor in _baseGroup.anchors)
			{
				// Skips anchors that already have a handle, so repeated calls add no duplicates.
				if (anchor.transform.Find("MoveAnchor") == null)
				{
					var handle = (GameObject)Object.Instantiate(Resources.Load(moveAnchorPrefab));
					handle.name = "MoveAnchor";
					handle.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
					handle.transform.SetParent(anchor.transform);
					handle.transform.localPosition = Vector3.zero;
					handle.GetComponent<AnchorHandle>().Init(anchor.transform, this);
				}
			}
		}

		/// <summary>
		/// Destroys all anchor handles in the scene for the selected group
		/// </summary>
		public void HideHandles()
		{
			// Removes handles of every group in the scene, not only this one.
			var oldHandles = Object.FindObjectsOfType<AnchorHandle>();
			foreach (var oldHandle in oldHandles)
			{
				Object.Destroy(oldHandle.gameObject);
			}
		}

        /// <summary>
        /// Adds a new anchor to the group
        /// </summary>
		public void AddAnchor()
		{
			_baseGroup.AddAnchor();
            var last = _baseGroup.anchors[_baseGroup.anchors.Count - 1];
            var point = last.transform.position;
			// The new last anchor is clamped into the play area, keeping its z.
			point = LevelCreatorManager.Instance.GetClampedPosition(point);
			point.z = last.transform.position.z;
			last.transform.position = point;
            UpdateGroup();

            if(_baseGroup.groupType == GroupType.Path)
			{
				UpdateAnchorTypes();
            }
			ShowHandles();
			LevelCreatorManager.Instance.groupUI.UpdateGroupButtons();
		}
		
		/// <summary>
		/// Removes the latest anchor
		/// </summary>
		public void RemoveAnchor()
		{
			// A track always keeps at least two anchors, and a two-anchor track cannot stay a
			// closed loop.
			if(_baseGroup.anchors.Count > 2)
				_baseGroup.RemoveAnchor(_baseGroup.anchors.Count - 1);
			if (_baseGroup.anchors.Count == 2)
				_baseGroup.closed = false;
            UpdateGroup(true);
			if (_baseGroup.groupType == GroupType.Path)
				UpdateAnchorTypes();
			LevelCreatorManager.Instance.groupUI.UpdateGroupButtons();
		}
        #endregion

        /// <summary>
        /// Removes all attached objects from the level and destroys them
        /// </summary>
		public void Destroy()
		{
			foreach (var bo in attachedObjects)
			{
				if (bo)
				{
					LevelCreatorManager.Instance.RemoveObject(bo);
					Object.Destroy(bo.gameObject);
				}
			}
		}

		/// <summary>
		/// Adds a new BaseObject to the root group object's list of attached items
		/// This is used instead of direct list edits to prevent duplicates from being added
		/// </summary>
		/// <param name="bo">BaseObject to attach to the group</param>
		public void AddObject(BaseObject bo)
        {
			//We don't want to add duplicate objects
			if (!attachedObjects.Contains(bo))
				attachedObjects.Add(bo);
        }

		#region Undo
		
		public override void AddRecordData()
		{
			// Only public fields marked SaveLC are recorded for undo, stored under their field
			// names.
			var fields = _baseGroup.GetType().GetFields();
			foreach (var fieldInfo in fields)
			{
				var attributes = fieldInfo.GetCustomAttributes(true);
				foreach (var attribute in attributes)
				{
					if (attribute is SaveLC)
					{
						CurrentBuilder.extraValues.Add(new SavedValue(fieldInfo.Name, fieldInfo.GetValue(_baseGroup)));	
					}
				}
			}
		}

		public override void RestoreRecordData()
		{
			var fields = _baseGroup.GetType().GetFields();
			foreach (var fieldInfo in fields)
			{
				var attributes = fieldInfo.GetCustomAttributes(true);
				foreach (var attribute in attributes)
				{
					if (attribute is SaveLC)
					{
						// Fields with no saved value keep their current value.
						var val = CurrentBuilder.extraValues.FirstOrDefault(x => x.name.Equals(fieldInfo.Name));
						if (val != null)
						{
							fieldInfo.SetValue(_baseGroup, val.myValue);
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Refreshes bAnchor list to ensure the scene correctly matches up
		/// with the back end
		/// </summary>
		private void UpdateAnchorTypes()
		{
			//Special case junk that we need to offset 
			//the default closing behavior of the group system
			//due to the way paths are made
			foreach (var anchor in _baseGroup.anchors)
			{
				// Clears every anchor first, so only the two ends can be open or end-of-line and
				// interior anchors never keep old flags.
				anchor.canFallOff = false;
				anchor.isEndOfLine = false;
			}

			_baseGroup.anchors[0].canFallOff = !_pathClosedLeft;
			_baseGroup.anchors[0].isEndOfLine = _pathClosedLeft;
			_baseGroup.anchors[_baseGroup.anchors.Count - 1].canFallOff = !_pathClosedRight;
			_baseGroup.anchors[_baseGroup.anchors.Count - 1].isEndOfLine = _pathClosedRight;
			
			foreach (var anchor in _baseGroup.anchors)
			{
				anchor.UpdateGraphic();
			}
		}

		/// <summary>
		/// Moves an attached object to the closest point on the track
		/// </summary>
		/// <param name="bo"></param>
		private void UpdatePosition(BaseObject bo)
		{
			//This works also for conveyor
			var tform = bo.transform;
			var currentPos = tform.position;
			var closestPos = GetClosestPoint(currentPos, _baseGroup);
			closestPos.z = currentPos.z;
			tform.position = closestPos;
			// The object was just moved onto the track, so only its track references are
			// refreshed.
			CenterObject(bo, true, false);
		}

		/// <summary>
		/// Snaps a blob to the nearest rope or conveyor, or a saw to the nearest path anchor.
		/// Returns false only when nothing is hit; other objects and blobs on a seesaw return true
		/// untouched.
		/// </summary>
		public static bool CenterObject(BaseObject bo, bool setStartingVar = true, bool setPosition = true)
		{
			if (!bo)
				return true;
			var blob = bo.GetComponent<BaseBlob>();
            var saw = bo.GetComponent<Saw>();

            //Skip this
            if (!blob || blob.GetComponentInParent<Seesaw>())
			{
                if (!saw)
                    return true;
			}
			
			//Fixes issue with duplicating the object not having an ID
            if (blob && blob.Id == 0)
                blob.Id = blob.gameObject.GetInstanceID();

			RaycastHit2D hit;
			if (blob != null)
			{
				// Zero-direction cast with radius 0.4 acts as an overlap test around the object.
				hit = Physics2D.CircleCast(bo.transform.position, 0.4f, Vector2.zero, Mathf.Infinity, LayerMask.GetMask("Ropes", "Conveyor"));
			}
			else
			{
				hit = Physics2D.CircleCast(bo.transform.position, 0.4f, Vector2.zero, Mathf.Infinity, LayerMask.GetMask("Path"));
			}
			if (hit)
			{
				var bgroup = hit.collider.GetComponentInParent<BaseGroup>();
				var newPos = GetClosestPoint(hit.point, bgroup);
				var closestBA = GetClosestAnchor(hit.point, bgroup);
				if (setPosition)
				{
                    if (blob != null)
                    {
                        bo.transform.position = new Vector3(newPos.x, newPos.y, bo.transform.position.z);
                    }
				    if (saw != null)
				    {
				        bo.transform.position = new Vector3(closestBA.transform.position.x, closestBA.transform.position.y, bo.transform.position.z);
					}
				}
				
				//blobs
				if (setStartingVar)
				{
					if (blob != null)
					{
						blob.startingRope = hit.collider;
					}
					if (saw != null)
					{
					    saw.trackToFollow = bgroup;
						// A saw always sits on an anchor and starts from that anchor's index, even
						// when setPosition is false.
						bo.transform.position = new Vector3(closestBA.transform.position.x, closestBA.transform.position.y, bo.transform.position.z);
						saw.trackStartIndex = closestBA.Index;
					}
				}

				if (LevelCreatorManager.Instance)
				{
					var gc = hit.collider.GetComponentInParent<GroupCreator>();
					gc.AddObject(bo);
				}
			}
			else
			{
				return false;
			}
			return true;
		}
		
		private static BaseAnchor GetClosestAnchor(Vector2 point, BaseGroup bg)
		{
			BaseAnchor closestBaseAnchor = bg.anchors[0];
			foreach (var anchor in bg.anchors)
			{
				if (Vector2.Distance(point, anchor.transform.position) < Vector2.Distance(point, closestBaseAnchor.transform.position))
				{
					closestBaseAnchor = anchor;
				}
			}
			return closestBaseAnchor;
		}

		/// <summary>
		/// On a conveyor this is the nearest waypoint; otherwise the nearest point on any segment,
		/// with the last-to-first segment only on closed tracks.
		/// </summary>
		private static Vector3 GetClosestPoint(Vector3 currentPos, BaseGroup bg)
		{
			Vector3 closestPoint = Vector2.zero;
			Vector3 segmentPoint;
			var conveyor = bg.GetComponent<Conveyor>();
			if (conveyor != null)
			{
				closestPoint = conveyor.Waypoints[0].point;
				foreach (var waypoint in conveyor.Waypoints)
				{
					if (Vector2.Distance(currentPos, waypoint.point) < Vector2.Distance(currentPos, closestPoint))
					{
						closestPoint = waypoint.point;
					}
				}
				return closestPoint;
			}
			for (var i = 0; i < bg.anchors.Count; i++)
			{
				//If last bAnchor, use 0 (go back to top & connect anchors)
				if (i == bg.anchors.Count - 1)
				{
					if (!bg.closed)
					{
						// Open track: the last anchor has no outgoing segment, so the best point
						// so far is final.
						return closestPoint;
					}
					segmentPoint = GetClosestPointInLine(bg.anchors[i].transform.position,
						bg.anchors[0].transform.position, currentPos);
				}
				else
				{
					segmentPoint = GetClosestPointInLine(bg.anchors[i].transform.position,
						bg.anchors[i + 1].transform.position, currentPos);
				}
				if (i == 0)
				{
					closestPoint = segmentPoint;
				}
				else
				{
					if (Vector2.Distance(currentPos, segmentPoint) < Vector2.Distance(currentPos, closestPoint))
					{
						closestPoint = segmentPoint;
					}
				}
			}
			return closestPoint;
		}

		private static Vector3 GetClosestPointInLine(Vector3 beginLine, Vector3 endLine, Vector3 currentPos)
		{
			var beginToPoint = currentPos - beginLine;
			var beginToEnd = (endLine - beginLine).normalized;
			var lineLength = Vector3.Distance(beginLine, endLine);
			// Projection length of the point onto the segment; e.g. from (0,0) to (4,0), the point
			// (1,3) gives 1 and maps to (1,0).
			var distance = Vector3.Dot(beginToEnd, beginToPoint);
			// Projections before the start or past the end clamp to that endpoint.
			if (distance <= 0)
				return beginLine;
			if (distance >= lineLength)
				return endLine;
			return beginLine + beginToEnd*distance;
		}
	}
}

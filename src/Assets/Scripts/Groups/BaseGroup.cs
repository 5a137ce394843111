/*
 * Builds the visible and physical form of a chain of anchors. Anchors are child objects held in an
 * ordered list, and Connect turns them into line-prefab instances under a fresh Content child,
 * each with a LineRenderer path, an EdgeCollider2D in local coordinates and matching Waypoints.
 * Straight and conveyor groups join consecutive anchors with padded straight segments and can
 * close the loop. Curve groups treat odd list positions as quadratic Bezier handles between even
 * endpoints. Editing calls reorder or add anchors, then re-flag handles through MakeCurve or
 * MakeLine, which also rename and reindex. Start builds content in play mode only when none
 * exists, then scales textures to segment length.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Managers;
using LevelCreator;
using UnityEngine;

namespace Assets.Scripts.Groups
{
	/// <summary>
	/// SelectionBase makes a click on a child anchor or line in the editor select this group.
	/// ExecuteInEditMode lets Awake and Start run outside play mode, which is why Start checks
	/// Application.isPlaying.
	/// </summary>
	[SelectionBase]
	[ExecuteInEditMode]
	public class BaseGroup : MonoBehaviour
	{
		[HideInInspector]
		public LineTypes lineType;

		[HideInInspector]
		public int segments;

		/// <summary>
		/// Only CreateLine reads this. When it is true and there are at least two anchors, an extra
		/// segment joins the last anchor back to the first.
		/// </summary>
		[SaveLC]
		[HideInInspector]
		public bool closed;

		/// <summary>
		/// For curves, the endpoint anchor sprites are hidden and a random anchor prefab is placed
		/// at every sampled curve point instead.
		/// </summary>
		[ExecuteInEditMode]
		[HideInInspector]
		public bool showAllAnchors;

		/// <summary>
		/// When set, straight-line anchors turn to face the next anchor, and curve anchor graphics
		/// follow the curve direction.
		/// </summary>
		[HideInInspector]
		public bool rotateAnchors;

		/// <summary>
		/// One prefab is picked at random per anchor or per curve sample. When the list is empty,
		/// CreateAnchor builds a bare anchor and AddAnchorGraphic places nothing.
		/// </summary>
		public List<GameObject> anchorPrefabs = new List<GameObject>();

		[HideInInspector]
		public GameObject linePrefab;

		public GroupType groupType = GroupType.Wall;
		/// <summary>
		/// World-space length by which each straight segment's rendered ends are pushed outward
		/// past the anchors. Rope groups ignore it, and colliders never use it.
		/// </summary>
		public float padding = 0.10f;
		[HideInInspector]
		public int points = 5;
		[HideInInspector]
		public bool showLabels = true;
		[HideInInspector]
		public bool showLines = true;
		[HideInInspector]
		public Color colorConnection = Color.blue;

		[HideInInspector]
		public List<BaseAnchor> anchors = new List<BaseAnchor> ();

		/// <summary>
		/// Rebuilt by Connect; ScaleMaterials reads each entry's start and end positions.
		/// </summary>
		public List<LineRendererExtended> lines = new List<LineRendererExtended> ();

		/// <summary>
		/// Filled by AddPosition during Connect, or rebuilt from colliders by SetWayPoints. Both
		/// paths skip entries already present through Contains.
		/// </summary>
		public List<Waypoint> Waypoints;
		public Transform contentParent;

		void SetRotation (BaseAnchor current, BaseAnchor lookAt)
		{
			// The direction to lookAt is used as the up vector, and only the resulting Z Euler
			// angle is kept. This turns the anchor in the 2D plane so its local up points at
			// lookAt.
			Quaternion lookRotation = Quaternion.LookRotation (current.transform.forward, (Vector2)lookAt.transform.position - (Vector2)current.transform.position);
			lookRotation = Quaternion.Euler (0f, 0f, lookRotation.eulerAngles.z);
			current.transform.rotation = lookRotation;
		}

		public void CreateAnchor ()
		{
			Vector3 spawnPos;
			// A new anchor appears one unit up and one unit right of the last anchor, or of the
			// group when the list is empty.
			if (anchors.Count > 0)
				spawnPos = anchors [anchors.Count - 1].transform.position + Vector3.up + Vector3.right;
			else
				spawnPos = gameObject.transform.position + Vector3.up + Vector3.right;

			if (groupType == GroupType.Rope)
				spawnPos.z = ZIndexManager.GetZIndex (ObjectName.RopeAnchor);
			if (groupType == GroupType.Wall)
				spawnPos.z = ZIndexManager.GetZIndex (ObjectName.WallAnchor);


			BaseAnchor newAnchorScript;
			GameObject newAnchor;
			// Without prefabs, a bare object gets a BaseAnchor plus a SpriteRenderer wired in as
			// its AnchorRenderer.
			if (anchorPrefabs != null && anchorPrefabs.Count > 0)
			{
				newAnchor = Instantiate(anchorPrefabs[UnityEngine.Random.Range(0, anchorPrefabs.Count)], spawnPos, Quaternion.identity);
				newAnchorScript = newAnchor.GetComponent<BaseAnchor>();
			}
			else
			{
				newAnchor = new GameObject();
				newAnchor.transform.position = spawnPos;
				newAnchorScript = newAnchor.AddComponent<BaseAnchor>();
				newAnchorScript.AnchorRenderer = newAnchor.AddComponent<SpriteRenderer>();
			}
			newAnchor.name = "Anchor";
			newAnchor.transform.SetParent (gameObject.transform);
			// Name and Index are not set here; MakeCurve or MakeLine refresh them through
			// UpdateListIndex.
			anchors.Add (newAnchorScript);

		}

		public void AddAnchor ()
		{
			CreateAnchor ();
			// From an empty list, a curve gets start, handle and end (three anchors). From three
			// anchors it gets a handle and a new end, giving five, which matches CreateCurve
			// stepping by two.
			if (lineType == LineTypes.Curve) {
				if (anchors.Count == 1) {
					CreateAnchor ();
					CreateAnchor ();
				} else {
					CreateAnchor ();
				}
			}
		}

		public void RemoveAnchor (int index)
		{
			// index must lie within the list. After the removal, a handle left in the last
			// position is removed too, so the list does not end on a curve handle.
			if (anchors.Count > 0) {
				DestroyImmediate (anchors [index].gameObject);
				anchors.RemoveAt (index);


				int lastIndex = anchors.Count - 1;
				if (lastIndex >= 0 && anchors [lastIndex].IsHandle) {
					DestroyImmediate (anchors [lastIndex].gameObject);
					anchors.RemoveAt (lastIndex);
				}
			}
		}

		public virtual void UpdateAnchors ()
		{
		}

		/// <summary>
		/// Names each anchor by role and position and stores that position in Index. It must run
		/// after any reorder so names and indices match list order.
		/// </summary>
		public void UpdateListIndex ()
		{
			for (int i = 0; i < anchors.Count; i++) {
				if (anchors [i].IsHandle)
					anchors [i].transform.name = "Handle " + i;
				else
					anchors [i].transform.name = "Anchor " + i;

				anchors [i].Index = i;
			}
		}

		/// <summary>
		/// Moves the first anchor to the end, so A,B,C becomes B,C,A; needs at least one anchor.
		/// Handle flags are then recomputed from the new positions.
		/// </summary>
		public void RotateLeft ()
		{
			BaseAnchor replaced = anchors [0];

			anchors.RemoveAt (0);
			anchors.Add (replaced);

			if (lineType == LineTypes.Curve)
				MakeCurve ();
			else
				MakeLine ();
		}

		/// <summary>
		/// Moves the last anchor to the front, so A,B,C becomes C,A,B; this also needs a non-empty
		/// list.
		/// </summary>
		public void RotateRight ()
		{
			int indexLast = anchors.Count - 1;
			BaseAnchor replaced = anchors [indexLast];


			anchors.RemoveAt (indexLast);
			anchors.Insert (0, replaced);

			if (lineType == LineTypes.Curve)
				MakeCurve ();
			else
				MakeLine ();
		}

		/// <summary>
		/// For an odd count n, position i maps to n - 1 - i, which keeps its parity, so handles
		/// stay at odd positions. Flags are recomputed anyway.
		/// </summary>
		public void Reverse ()
		{
			anchors.Reverse ();

			if (lineType == LineTypes.Curve)
				MakeCurve ();
			else
				MakeLine ();
		}

		public void DeleteAnchors ()
		{
			for (int i = 0; i < anchors.Count; i++) {
				DestroyImmediate (anchors [i].gameObject);
			}
			// The list is replaced only after every anchor object has been destroyed.
			anchors = new List<BaseAnchor> ();
		}

		public void MakeCurve ()
		{
			for (int i = 0; i < anchors.Count; i++) {
				// Odd positions become hidden handles, except the final position, which stays a
				// visible endpoint. Five anchors give A,H,A,H,A, and four give A,H,A,A.
				if (i % 2 != 0 && i < anchors.Count - 1) {
					anchors [i].IsHandle = true;
					anchors [i].ShowSprite (false);
				} else {
					anchors [i].IsHandle = false;
					anchors [i].ShowSprite (true);
				}
			}
			UpdateListIndex ();
		}

		public void MakeLine ()
		{
			for (int i = 0; i < anchors.Count; i++) {
				anchors [i].IsHandle = false;
				anchors [i].ShowSprite (true);
			}
			UpdateListIndex ();
		}

		public virtual void Awake ()
		{
			// Picks up BaseAnchor components on direct children that the list lacks and appends
			// them in child order. Deeper descendants are not searched.
			foreach (Transform child in transform) {
				BaseAnchor baseAnchor = child.GetComponent<BaseAnchor>();
				if (baseAnchor != null && !anchors.Contains(baseAnchor))
				{
					anchors.Add(baseAnchor);
				}
			}
        }

		public virtual void Start(){
			// Content is built only in play mode, and only when there is no Content container yet
			// or it has no children.
			if (Application.isPlaying) {
				if (contentParent == null || contentParent.childCount == 0) {
                    Connect();
				}

				ScaleMaterials();
			}
		}

		public virtual void ScaleMaterials(){
			foreach (LineRendererExtended lr in lines) {
				// Reading material gives each renderer its own material instance, so every
				// segment's texture scale is set independently.
				lr.lineRenderer.material.mainTextureScale = GetMaterialScale (lr.startPos, lr.endPos);
			}
		}

		public virtual void SetWayPoints(){
			Waypoints = new List<Waypoint> ();

			// GetComponentsInChildren also returns this object's own colliders. Collider points
			// are local, so each one goes to world space through its collider's transform.
			EdgeCollider2D[] edgeColliders = gameObject.GetComponentsInChildren<EdgeCollider2D> ();
			foreach (EdgeCollider2D edgeC in edgeColliders) {
				foreach(Vector2 point in edgeC.points){
					Waypoint wpoint = new Waypoint (edgeC.transform.TransformPoint (point));
					if (!Waypoints.Contains (wpoint))
						Waypoints.Add (wpoint);		
				}
			}
		}

		internal void Clear(){
			Waypoints = new List<Waypoint> ();
			lines = new List<LineRendererExtended> ();
			// Find returns only the first matching child, so the loop repeats until no child named
			// Content is left. Old line objects are destroyed along with it.
			var childZero = transform.Find( "Content" );

			while( childZero != null )
			{
				DestroyImmediate( childZero.gameObject );
				childZero = transform.Find( "Content" );
			}

			// The new container has zero local position, identity rotation and unit scale, so the
			// world positions that CreateLine and CreateCurve assign stay as set.
			GameObject parentL = new GameObject ("Content");	

			parentL.transform.parent = transform;
			parentL.transform.localPosition = Vector3.zero;
			parentL.transform.localRotation = Quaternion.identity;
			parentL.transform.localScale = Vector3.one;
			contentParent = parentL.transform;
		}

		public virtual void Connect(bool isLevel = true)
		{
			// The group's own Z is taken from its type before anything is built.
			Vector3 pos1 = transform.position;
			pos1.z = ZIndexManager.GetZIndex(groupType);
			transform.position = pos1;

			// Clear runs before the empty check, so a group with no anchors ends up with an empty
			// Content container.
			Clear ();

			if (anchors.Count == 0)
				return;

			// Conveyor and straight share CreateLine; any other line type builds no lines.
			switch (lineType) {
                case LineTypes.Conveyor:
				case LineTypes.Straight:
                    CreateLine();
                    break;
				case LineTypes.Curve:
                    CreateCurve();
					break;
			}

			// After building, Rope and Wall anchors get their anchor-specific depth, and Path
			// anchors get the path depth.
			foreach (BaseAnchor anchor in anchors) {
				Vector3 pos = anchor.transform.position;

				if (groupType == GroupType.Rope)
					pos.z = ZIndexManager.GetZIndex(ObjectName.RopeAnchor);
				if (groupType == GroupType.Wall)
					pos.z = ZIndexManager.GetZIndex(ObjectName.WallAnchor);
				if (groupType == GroupType.Path)
					pos.z = ZIndexManager.GetZIndex(ObjectName.Path);
				anchor.transform.position = pos;
			}

		}

		internal Vector2 GetMaterialScale (Vector2 startPoint, Vector2 endPoint)
		{
			// Texture repeats scale with segment length. A 5-unit segment gives (8, 1), and a
			// prefab whose name contains Wood divides that to (1, 1). linePrefab must be set.
			float dist = Vector2.Distance (startPoint,endPoint)*1.6f;
			if(linePrefab.name.Contains("Wood"))
				dist /= 8;

			Vector2 tScale = new Vector2 (dist, 1f);

			return tScale;
		}

		private void CreateLine()
		{
			// An open list of n anchors gives n - 1 segments. A closed list of at least two gives
			// n, e.g. three closed anchors give 0-1, 1-2 and 2-0.
			for (int i = 0; i < anchors.Count; i++)
			{
				// A single anchor has no segment, closed or not.
				if ((!closed || anchors.Count == 1) && i == anchors.Count - 1)
					break;

				BaseAnchor current = anchors[i];
				BaseAnchor lookAt;
				// The closing segment has no next anchor, so the last anchor faces its predecessor
				// instead.
				if (i < anchors.Count - 1)
					lookAt = anchors[i + 1];
				else
					lookAt = anchors[i - 1];
				if (rotateAnchors)
                {
					SetRotation(current, lookAt);
                }
				GameObject newLine = Instantiate(linePrefab);

				float positionX, positionY;

				// The line object is centred between the segment's two ends and keeps the prefab's
				// own Z.
				positionX = anchors[i].transform.position.x + (i + 1 == anchors.Count
						? anchors[0].transform.position
						: anchors[i + 1].transform.position).x;
				positionY = anchors[i].transform.position.y + (i + 1 == anchors.Count
						? anchors[0].transform.position
						: anchors[i + 1].transform.position).y;

				positionX /= 2f;
				positionY /= 2f;

				Vector3 pos = new Vector3(positionX, positionY, newLine.transform.position.z);

				newLine.transform.SetParent(contentParent);
				newLine.transform.position = pos;

				LineRendererExtended rendExt = new LineRendererExtended();
				rendExt.lineRenderer = newLine.GetComponent<LineRenderer>();
				EdgeCollider2D eCollider = newLine.GetComponent<EdgeCollider2D>();

				List<Vector2> eLineColliderpoints = new List<Vector2>(2);

				rendExt.startPos = anchors[i].transform.position;
				rendExt.endPos = i + 1 == anchors.Count ? anchors[0].transform.position : anchors[i + 1].transform.position;
				rendExt.lineRenderer.SetVertexCount(2);

				Vector3 pointZero = anchors [i].transform.position;
				Vector3 pointOne = i + 1 == anchors.Count ? anchors [0].transform.position : anchors [i + 1].transform.position;
				// Each rendered end moves outward by padding along the segment. Anchors (0,0) and
				// (2,0) with padding 0.1 render from (-0.1,0) to (2.1,0), while the collider keeps
				// the unpadded ends in the line's local space.
				AddPosition(rendExt.lineRenderer, eLineColliderpoints, 0, pointZero, (pointZero - pointOne).normalized * padding, newLine.transform, anchors[i]);
				AddPosition(rendExt.lineRenderer, eLineColliderpoints, 1, pointOne, (pointOne- pointZero).normalized * padding, newLine.transform, i + 1 == anchors.Count ? anchors[0] : anchors[i + 1]);




				lines.Add(rendExt);
				// Line prefabs without an EdgeCollider2D still render and still add waypoints.
				if (eCollider)
				{
					eCollider.points = eLineColliderpoints.ToArray();
				}
			}
        }

		/// <summary>
		/// Create a curved line between points. Use only 3 starting points.
		/// </summary>
		/// <returns>The curved line points.</returns>
		/// <param name="startingPoints">Starting points. Vector2 array with 3 elements.</param>
		/// <param name="numberOfPoints">Number of points. 2 is the minimum.</param>
		public static List<Vector2> CreateCurvedLinePoints(Vector2[] startingPoints, int numberOfPoints)
		{
			var curvePoints = new List<Vector2> (numberOfPoints);
			for (int pointNumber = 0; pointNumber < numberOfPoints; pointNumber++)
			{
				// t is spread evenly from 0 to 1. With three points, t is 0, 0.5 and 1, and the
				// middle sample is 0.25 p0 + 0.5 p1 + 0.25 p2.
				float t = pointNumber / (float)(numberOfPoints - 1);
				Vector2 point = (1 - t) * (1 - t) * startingPoints[0] + 2 * (1 - t) * t * startingPoints[1] + t * t * startingPoints[2];
				curvePoints.Add (point);
			}
			return curvePoints;
		}

		/// <summary>
		/// Create points on a circle arc around a center position.
		/// </summary>
		/// <param name="centerPosition">Center position.</param>
		/// <param name="radius">Radius.</param>
		/// <param name="numberOfPoints">Number of points.</param>
		/// <param name="inputRadians">Start angle in radians.</param>
		public static List<Vector2> CreateSemiCircle(Vector2 centerPosition, float radius, int numberOfPoints, float inputRadians) {
			
			List<Vector2> tCircleLinepoints = new List<Vector2>(numberOfPoints);

			// Angles step by PI / numberOfPoints from the start angle and exclude both ends of the
			// half-turn, giving numberOfPoints - 1 points. Sin gives X and Cos gives Y, so angle 0
			// points along +Y and angles grow clockwise. Four points, radius 1 and start 0 give
			// offsets (0.71,0.71), (1,0) and (0.71,-0.71).
			for (int i = 1; i < numberOfPoints; i++) {
				float t = i * 0.5f / numberOfPoints;
				float rad = t * Mathf.PI * 2.0f;
				float tX = Mathf.Sin (rad + inputRadians) * radius;
				float tY = Mathf.Cos(rad + inputRadians) * radius;

                tCircleLinepoints.Add (new Vector2(tX, tY) + centerPosition);
			}
			return tCircleLinepoints;
		}

		private void CreateCurve()
		{
			// Each curve uses an endpoint at i, a handle at i + 1 and an endpoint at i + 2, and
			// the next curve starts on this one's end. Five anchors give curves 0-1-2 and 2-3-4;
			// fewer than three give none.
			for (int i = 0; i < anchors.Count - 2; i += 2)
			{
				GameObject newLine = Instantiate(linePrefab);
                
				LineRendererExtended rendExt = new LineRendererExtended();
				rendExt.lineRenderer = newLine.GetComponent<LineRenderer>();
				EdgeCollider2D eCollider = newLine.GetComponent<EdgeCollider2D>();

				rendExt.startPos = anchors[i].transform.position;
				// With an even anchor count the trailing anchor starts no curve.
				rendExt.endPos = anchors[i + 2].transform.position;

				float posX = anchors[i].transform.position.x + (i + 1 == anchors.Count ? anchors[i].transform.position : anchors[i + 2].transform.position).x;
				float posY = anchors[i].transform.position.y + (i + 1 == anchors.Count ? anchors[i].transform.position : anchors[i + 2].transform.position).y;
				posX /= 2f;
				posY /= 2f;

				Vector3 pos = new Vector3(posX, posY, newLine.transform.position.z);

				newLine.transform.SetParent(contentParent);
				newLine.transform.position = pos;

				rendExt.lineRenderer.SetVertexCount(points);
				// Endpoint sprites are hidden because a sampled graphic lands on every curve
				// point, both ends included.
				if (showAllAnchors) {
					anchors [i].ShowSprite (false);
					anchors [i + 2].ShowSprite (false);
				}
				Vector3 previousPosition = anchors [i].transform.position;
				previousPosition.z += 0.1f;//*********************forwardTo for new anchor prefab rotation

				List<Vector2> edgeColliderlistOfPoints = new List<Vector2>(2);

				for (int j = 0; j < points; j++)
				{
					// The first and last samples lie exactly on the endpoint anchors. Curve points
					// get no padding offset.
					float t = j / (points - 1f);
					Vector3 position = (1 - t) * (1 - t) * anchors[i].transform.position	+ 2 * (1 - t) * t * anchors[i + 1].transform.position	+ t * t * anchors[i + 2].transform.position;

					// Only the end samples pass their anchor, so only those waypoints take that
					// anchor's canFallOff value.
					if(j == 0)
						AddPosition(rendExt.lineRenderer, edgeColliderlistOfPoints, j, position, Vector3.zero, newLine.transform, anchors[i]);
					else if(j == points - 1)
						AddPosition(rendExt.lineRenderer, edgeColliderlistOfPoints, j, position, Vector3.zero, newLine.transform, anchors[i + 2]);
					else
						AddPosition(rendExt.lineRenderer, edgeColliderlistOfPoints, j, position, Vector3.zero, newLine.transform, null);


					if (showAllAnchors) {
						// Facing is the previous sample minus the next one, pointing back along
						// the curve. At the first sample, the previous position differs only in Z,
						// which the Vector2 parameter drops. At the last sample, only the backward
						// step counts.
						Vector3 facingTo = previousPosition - position;
						if (j + 1 < points) {
							float t2 = (j + 1) / (points - 1f);
							Vector3 position2 = (1 - t2) * (1 - t2) * anchors[i].transform.position + 2 * (1 - t2) * t2 * anchors[i + 1].transform.position + t2 * t2 * anchors[i + 2].transform.position;
							facingTo += position - position2;
						}
						AddAnchorGraphic (position, facingTo);
					}

					previousPosition = position;
				}
				if (eCollider)
					eCollider.points = edgeColliderlistOfPoints.ToArray();
				lines.Add(rendExt);
            }
		}

		private void AddAnchorGraphic(Vector3 pos, Vector2 facingDir)
		{
			if (anchorPrefabs.Count == 0)
				return;
			// Graphics get a fixed Z of -0.1 whatever the group type.
			pos.z = -0.1f;

			GameObject newAnchor = Instantiate(anchorPrefabs[Random.Range(0, anchorPrefabs.Count)], pos, Quaternion.identity);
			newAnchor.transform.SetParent(contentParent);
			// Without rotateAnchors the graphic keeps identity rotation.
			if (rotateAnchors)
				newAnchor.transform.up = facingDir;
		}

		internal void AddPosition(LineRenderer lRenderer, List<Vector2> eCollider, int index, Vector3 pos, Vector3 offset, Transform relativeTo, BaseAnchor ba = null)
		{
			// Depth comes from the group type and is applied before the renderer, collider and
			// waypoint use the point.
			if (groupType == GroupType.Rope)
				pos.z = ZIndexManager.GetZIndex(ObjectName.Rope);
			if (groupType == GroupType.Wall)
				pos.z = ZIndexManager.GetZIndex(ObjectName.Wall);
			if (groupType == GroupType.Path)
				pos.z = ZIndexManager.GetZIndex(ObjectName.Path);

			// Rope lines ignore the offset, so padding never lengthens a rope.
			if (groupType != GroupType.Rope) {
				lRenderer.SetPosition (index, pos+offset);
			} else {
				lRenderer.SetPosition (index, pos);
			}

			// Indices must arrive in order from 0. A slot is appended when index is one past the
			// end, then filled with the unpadded point in relativeTo's local space.
			if (eCollider.Count - 1 < index) {
				eCollider.Add (new Vector2 ());
			}
			eCollider [index] = relativeTo.InverseTransformPoint(pos);

			// Waypoints use the unpadded world position; isEnd is set only when an anchor is
			// passed in.
			Waypoint wpoint = new Waypoint ((Vector2)pos);
			if (ba != null) {
				wpoint.isEnd = ba.canFallOff;
			}
			if (!Waypoints.Contains (wpoint))
				Waypoints.Add (wpoint);
		}

	}
}

/*
 * One recorded snapshot of an object's state at an undo step: transform, activity flags, colour,
 * direction, movement and waypoint progress. It also holds blob-specific physics and rope state,
 * attached blob ids and extra saved values.
 */
using Assets.Scripts.Enums;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Groups;

namespace Assets.Scripts.Misc
{
    public class UndoData
    {
        public int stepIndex;
        public bool used = false;
        public Vector3 position;
        public Vector3 scale;
        public Quaternion rotation;
        public bool goalHasWon;
        public bool goalShowSpotlight;
        public bool objectActive;
        public bool starTriggerEnabled;
        public bool coroutineActive;
        public BlobColor color;
        public Direction movingInDirection;
        public bool coverSplat;
        public bool specialSplat;
        public PathedMovementType movementType;
        public int moveGateCount;
        public int currentWaypoint;
        public bool obstacleActivated;
        public BaseGroup track;

        //for blobs
        public Waypoint lastWaypoint;
        public bool isDormant;
        public bool isLandingInCan;
        public bool isInObject;
        public bool isOnRope;
        public Vector2 blobVelocity;
        public float gravityScale;
        public Collider2D ropeSegment;
        public BlobSize blobSize;
        /// <summary>
        /// Both lists start empty rather than null, so entries can be appended straight after a
        /// snapshot is created.
        /// </summary>
        public List<int> attachedBlobIds = new List<int>();
        public List<LevelCreator.SavedValue> extraValues = new List<LevelCreator.SavedValue>();
    }
}

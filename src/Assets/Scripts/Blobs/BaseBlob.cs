/*
 * Runs one blob: it walks along rope or conveyor waypoints, is grabbed and dragged by pointer
 * input to aim, is launched with a velocity taken from its Firing helper, and reacts to triggers,
 * collisions and particles from ropes, walls, goals, blenders and hazards. Pointer down freezes
 * the body and opens a firing zone. Each drag hands a world point to Firing.OnDrag once the point
 * is past a minimum distance. Pointer up either fires from Firing.StartFirePosition or, after a
 * press shorter than half a second, turns the blob around. While a walkthrough is playing, every
 * input handler first asks Manager.Playback, which can block the input or substitute a scripted
 * drag point. Collision callbacks leave state such as _ropeHitPosition and _freshPhysicsHit for
 * the next Update to apply, and the record and restore methods copy state to and from
 * CurrentBuilder.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Assets.Scripts.Components;
using Assets.Scripts.Managers;
using Assets.Scripts.Groups;
using Assets.Scripts.Extensions;
using Assets.Scripts.Enums;
using Assets.Scripts.Items;
using Assets.Scripts.Misc;
using Assets.Scripts.Walkthrough;

namespace Assets.Scripts.Blobs
{
    public class BaseBlob : Colorable, IPointerDownHandler, IPointerUpHandler, IDragHandler, IManageZIndex
    {
        /// <summary>
        /// Compared with Manager.Playback.currentBlobId so that, during a walkthrough, only the
        /// blob with the matching id reacts to input.
        /// </summary>
        [SerializeField]
        int _id;
        /// <summary>
        /// When assigned, Start puts the blob on this rope with catchRope true, which leaves
        /// CanBeSelected false.
        /// </summary>
        [HideInInspector]
        public Collider2D startingRope;

        public GameObject fingerObject; // Object to drag around in Ungrouped Mode
        public GameObject ringObject; // Displays ring around Blob to show current color
        public GameObject spriteObject; // Dispalys sprite to show current color
        public GameObject spritePivot; // Control rotation of sprite blob during aiming
        public GameObject uiInput; // Us in detecting input;
        public GameObject deathSplashPrefab;
        [Tooltip("This is the collider used for the butt during the stretch animations")]
        public GameObject secondaryCollider;
        public GameObject HandOne;
        public GameObject HandTwo;
        public float Speed;

        [HideInInspector]
        public Quaternion TargetRotation;

        [Header("BaseBlob")]
        public Direction movingInDirection = Direction.Left;

        [HideInInspector]
        public float rotateSpeed = 100f; // Degrees per second

        /// <summary>
        /// OnPointerDown only grabs the blob while this is true. SetOnRope sets it to the opposite
        /// of its catchRope argument.
        /// </summary>
        bool _canBeSelected = true;
        public bool CanBeSelected { get { return _canBeSelected; } set { _canBeSelected = value; } }
        /// <summary>
        /// Displacement since the previous Update. It drives the off-rope rotation, the walking
        /// direction chosen on landing, and the direction the death splash faces.
        /// </summary>
        Vector2 _dirOfTravel = Vector2.zero;

        Camera _mainCamera;

        CircleCollider2D _collider;
        Collider2D _ignoreCollisionWith;
        Rigidbody2D _rigidBody;
        Blob_Animation _anim;


        BlobSize _size;

        // When blob is on a rope...
        BaseGroup _ropeGroup;
        Waypoints _waypoints;        

        public bool IsOnRope { get { return _isOnRope; } set { _isOnRope = value; } }
        public bool IsDormant { get { return _isDormant; } set { _isDormant = value; } }     
        public Vector2 DirOfTravel { get { return _dirOfTravel; } }
        public Blob_Animation Anim
        {
            get
            {
                if (!_anim)
                {
                    _anim = GetComponentInChildren<Blob_Animation>();
                }
                return _anim;
            }
        }
        /// <summary>
        /// The setter acts only on a real change. Small scales the blob by 0.75 and its input
        /// object by 1/0.75, so the input object keeps its world size (0.75 × 1.333 = 1). The
        /// collider radius times lossyScale then changes, so SetDistances is rerun.
        /// </summary>
        public BlobSize Size
        {
            get { return _size; }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    if (_size == BlobSize.Small)
                    {
                        transform.localScale = Vector3.one * 0.75f;
                        uiInput.transform.localScale = Vector3.one / 0.75f;
                    }
                    else if (_size == BlobSize.Regular)
                    {
                        transform.localScale = Vector3.one;
                        uiInput.transform.localScale = Vector3.one;
                    }
                    _targetScale = transform.localScale;
                    SetDistances();
                }
            }
        }
        public CircleCollider2D Collider
        {
            get
            {
                if (!_collider)
                {
                    _collider = GetComponent<CircleCollider2D>();
                }
                return _collider;
            }
        }
        public Rigidbody2D Body
        {
            get
            {
                if (!_rigidBody)
                {
                    _rigidBody = GetComponent<Rigidbody2D>();
                }
                return _rigidBody;
            }
        }

        bool _isInBlender;
        bool _isOnRope = false;

        bool _isPointerDown;

        bool _isDormant = false;
        bool _isHeld = false;
        bool _isLandingInCan = false;

        // vars to fix refresh issue when hitting a rope
        bool _freshPhysicsHit = false;
        bool _ignoreNextCollision;

        /// <summary>
        /// Every assignment is passed on to the animation, so held and released states stay in step
        /// with the visuals.
        /// </summary>
        public bool IsHeld
        {
            get { return _isHeld; }
            set
            {
                _isHeld = value;
                Anim.SetHeld(_isHeld);
            }
        }
        /// <summary>
        /// Both are set in SetDistances to the collider radius times the world y scale. _width is
        /// also the radius used to look for the rope under the blob.
        /// </summary>
        float _maxDistance;
        float _width;

        public Vector2 PrevFrameVelocity { get { return _prevFrameVelocity; } }
        public Vector2 PreviousFireVelocity
        {
            get { return Firing.FiringVelocity; }
        }
        public float Width { get { return _width; } set { _width = value; } }

        public int Id { get { return _id; } set { _id = value; } }
        public float PointerTime { get { return _pointerTime; } set { _pointerTime = value; } }
        /// <summary>
        /// Created lazily with this blob as its owner, so the first access anywhere, including from
        /// SetDistances, builds it.
        /// </summary>
        public Firing Firing
        {
            get
            {
                if (_firing == null) _firing = new Firing(this);
                return _firing;
            }
            set
            {
                _firing = value;
            }
        }
        public Vector3 TargetScale { get { return _targetScale; } set { _targetScale = value; } }

        /// <summary>
        /// Realtime at the last press. A release less than 0.5 s later counts as a tap, which turns
        /// the blob instead of firing it.
        /// </summary>
        float _pointerTime;
        /// <summary>
        /// Position at Start. A blob that touches a rope while its velocity is zero is teleported
        /// back here.
        /// </summary>
        Vector2 _startPosition;
        Vector2 _prevFramePosition;
        Vector2 _prevFrameVelocity;

        /// <summary>
        /// Captured in FingerDown and restored by ResetBlob when aiming is cancelled.
        /// </summary>
        Quaternion _startRotation;
        Vector3 _targetScale;
        Vector3 _offsetMovement; // Used to shift blob behind strings in offset mode

        /// <summary>
        /// Chosen in FindStartingPositionOn and applied again by the next Update while
        /// _freshPhysicsHit is set.
        /// </summary>
        Vector3 _ropeHitPosition;
        Firing _firing;
        GameObject _currentRope;
        Collider2D _currentRopeCollider;

        /// <summary>
        /// Single-bit mask for the "Ropes" layer. For example, a layer index of 9 gives 1 &lt;&lt;
        /// 9 = 512.
        /// </summary>
        int _ropeLayerMask;
        /// <summary>
        /// Zone index from FiringZone.PointInsideZone. A value of -1 means the drag point is
        /// outside every zone.
        /// </summary>
        int _zone;

        /// <summary>
        /// Order matters: _waypoints must exist before SetOnRope uses it, and _startPosition is
        /// read before a starting rope can move the blob. The colour-change handler is registered
        /// before base.Start runs.
        /// </summary>
        public override void Start()
        {
            _mainCamera = Camera.main;
            _waypoints = new Waypoints();
            _ropeLayerMask = 1 << LayerMask.NameToLayer("Ropes");
            SetDistances();
            _startPosition = transform.position;
            _targetScale = transform.localScale;

            if (startingRope)
            {
                SetOnRope(startingRope, true);
            }

            OnColorChanged += UpdateValues;
            Manager.Events.PublishBlobCreatedEvent(this);
            base.Start();
        }
        /// <summary>
        /// Stored every physics step, before the simulation resolves contacts. Collision callbacks
        /// therefore see the velocity from before the impact, which bounces and the
        /// stationary-landing check depend on.
        /// </summary>
        void FixedUpdate()
        {            
            _prevFrameVelocity = Body.velocity;
        }
        void Update()
        {
            // Dormant means the blobs are currently at start location waiting for initial tap
            if (IsDormant)
            {
                return;
            }
            // Timescale is used as a test for pausing the game
            if (IsHeld && Time.timeScale < 1)
            {
                // Outside recording and playback, a blob held while the game is paused or slowed
                // is snapped back and released.
                if(!WalkthroughRecorder.Recorder.RecordingActivated && !Manager.Playback.playingWalkthrough)
                {
                    ResetBlob();
                    UnFreezeBlob();
                }                
            }
            // Example: moving from (1, 2) to (1.1, 2) gives (0.1, 0).
            _dirOfTravel = (Vector2)transform.position - _prevFramePosition;
            _prevFramePosition = transform.position;


            // This is here to fix issues when the blob hits a rope
            if (_freshPhysicsHit)
            {                
                // A collision callback has just placed the blob. Applying that position once more
                // here keeps the physics step from leaving it at the contact offset.
                transform.position = _ropeHitPosition;
                _freshPhysicsHit = false;
            }

            // On a rope and not held, the blob is driven along waypoints at Anim.MovementSpeed
            // units per second with its velocity zeroed. Off the rope, and only while time runs,
            // it is turned so that its up vector follows the direction of travel.
            if (IsOnRope)
            {
                if (!IsHeld)
                {
                    Body.velocity = Vector2.zero;
                    transform.position = Vector2.MoveTowards(transform.position, GetNextWaypoint(), Anim.MovementSpeed * Time.deltaTime);
                } // Implicit else is we do nothing                
            }
            else
            {
                // Do rotation
                if (Time.timeScale > 0)
                {
                    // Frame perfect angle matching                    
                    Body.MoveRotation(Quaternion.LookRotation(transform.forward, _dirOfTravel).eulerAngles.z);
                }                
            }
        }

        #region Input Events

        /// <summary>
        /// During a walkthrough, input is dropped when overridden or aimed at another blob. A tap
        /// step only records the press time, and a drag step activates point 2. An active power-up
        /// may then consume the press. A grab happens only on a rope, when not already held, when
        /// selectable, and at exactly normal time scale.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if(Manager.Playback.playingWalkthrough)
            {
                if (Manager.Playback.overrideInput) return;
                if (Id != Manager.Playback.currentBlobId) return;
                if (Manager.Playback.CurrentStep.isTap)
                {
                    _pointerTime = Time.realtimeSinceStartup;
                    Manager.Playback.overrideWalkthrough = true;
                }
                else
                {
                    Manager.Playback.overrideWalkthrough = true;
                    Manager.Playback.SetPointActive(2);
                }                
            }
            if (Manager.PowerUpManager.IsActive && Manager.PowerUpManager.InteruptsBlobInput)
            {
                if (Manager.PowerUpManager.ProcessBlob(this)) return;
            }
            if (IsOnRope && !IsHeld && CanBeSelected && Time.timeScale == 1f)
            {
                FingerDown();
            }
        }

        /// <summary>
        /// Zeroes motion and freezes both position and rotation, so physics cannot move the blob
        /// while it is aimed. The rope under the blob is found by an overlap circle of the blob's
        /// width on the rope mask. OnDragInWorld later takes that rope's collider, and the shot
        /// ignores it.
        /// </summary>
        public void FingerDown()
        {
            _pointerTime = Time.realtimeSinceStartup;
            WalkthroughRecorder.Recorder.ReportClick(this);
            _isPointerDown = true;
            IsHeld = true;
            Body.velocity = Vector2.zero;
            Body.angularVelocity = 0f;
            Body.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePosition;

            Firing.CanBeFired = true;
            if (Firing.CanBeFired)
            {
                _startRotation = transform.rotation;
                // Get rope that blob sits on and use it to get WidthOfStrings
                _currentRope = Physics2D.OverlapCircle(transform.position, _width, _ropeLayerMask).gameObject;
                // The zone is anchored at the current position and the blob's up vector, and it is
                // tinted with the blob's colour.
                Firing.CreateFiringZone(transform.position, transform.up, CurrentColor.GetColor());
            }
        }

        /// <summary>
        /// For a walkthrough drag step, a release is rejected and the aim reset when it comes under
        /// 0.5 s, when the blob cannot fire or is not firing, or when the release point fails the
        /// scripted drawback check. A tap step turns the blob on a quick release and resets it on a
        /// slow one. Only a drag step that passes, or any release outside a walkthrough, reaches
        /// FingerReleased.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (Manager.Playback.playingWalkthrough)
            {
                if(Manager.Playback.overrideInput)
                {
                    return;
                }
                else if(Id != Manager.Playback.currentBlobId)
                {
                    return;
                }
                else if(!Manager.Playback.CurrentStep.isTap)
                {
                    // this is to prevent accidental fire by tapping
                    if (Time.realtimeSinceStartup - _pointerTime < 0.5f || !Firing.CanBeFired ||
                        !Firing.IsFiring ||
                        !Manager.Playback.ValidateDrawback(_mainCamera.ScreenToWorldPoint(eventData.position)))
                    {
                        _anim.ButtOffsetY = 0;
                        ResetBlob();
                        Manager.Playback.overrideWalkthrough = false;
                        Manager.Playback.SetPointActive(1);
                        return;
                    }
                }
                else
                {
                    // A quick release counts as the scripted tap: the blob is released, turned
                    // around, and the step is marked as done.
                    if(Time.realtimeSinceStartup - _pointerTime < 0.5f)
                    {
                        _anim.ButtOffsetY = 0;
                        ShowButt(false);
                        _isPointerDown = false;
                        UnFreezeBlob();
                        Manager.Playback.hasTapped = true;
                        Manager.Playback.overrideWalkthrough = false;
                        SwitchDirection();
                        return;
                    }
                    else
                    {
                        Manager.Playback.overrideWalkthrough = false;
                        _anim.ButtOffsetY = 0;
                        ResetBlob();
                        return;
                    }                    
                }  
            }
            // _isPointerDown is set only by FingerDown, so a release without a matching grab does
            // nothing.
            if (_isPointerDown)
            {
                FingerReleased(eventData);
            }
        }

        /// <summary>
        /// The fire path snaps the blob back to the firing start position and launches it with
        /// Firing.FiringVelocity, then clears the aiming state and the trajectory display. The
        /// other path releases the blob. A press under 0.5 s turns it around and reports the turn,
        /// and a longer press cancels the recording.
        /// </summary>
        public void FingerReleased(PointerEventData eventData)
        {
            // If we are fully initialised and firing...
            if (Firing.CanBeFired && Firing.IsFiring)
            {
                // Record playback
                WalkthroughRecorder.Recorder.ReportFire(this, _mainCamera.ScreenToWorldPoint(eventData.position));

                // Override drawback if the walkthrough dictates it
                if (Manager.Playback.playingWalkthrough)
                {
                    // Replays the scripted drawback point, so the final velocity matches the
                    // walkthrough and not the pointer.
                    OnDragInWorld(Manager.Playback.CurrentDrawbackPoint, CurrentColor);
                }

                _anim.ButtOffsetY = 0;
                ShowButt(false);
                _isPointerDown = false;
                Firing.CanBeFired = false;
                // reset fire position
                transform.position = Firing.StartFirePosition;
                Body.MovePosition(Firing.StartFirePosition);
                spritePivot.transform.localRotation = Quaternion.identity;


                Manager.Events.PublishBlobFiredEvent();
                // ignoreRope is true, so the rope collider is ignored for 0.2 s through
                // IgnoreCollisionWith. isInstant and isRelative are false, so the velocity is
                // assigned directly.
                Fire(Firing.FiringVelocity, _currentRopeCollider, false, true, false);

                // All done, firing!
                Firing.IsFiring = false;
                FiringZone.Instance.HideTrajectory();

                // Hide hands
                Anim.ShowHands(false);

                // Tidy up
                Manager.Playback.overrideWalkthrough = false;
                // Tells playback that this shot's drawback has been handled.
                Manager.Playback.skipDrawback = true;
            }
            else
            {
                _anim.ButtOffsetY = 0;
                ShowButt(false);
                _isPointerDown = false;

                Manager.Playback.overrideWalkthrough = false;
                Manager.Playback.SetPointActive(1);

                UnFreezeBlob();
                // This is a hacky replacement for OnClick()

                if(Time.realtimeSinceStartup - _pointerTime < 0.5f)
                {
                    // Reached only for releases under 0.5 s, which act as a click.
                    SwitchDirection();
                    WalkthroughRecorder.Recorder.ReportTurn(this);
                }
                else
                {
                    WalkthroughRecorder.Recorder.Cancel();
                }
                
            }
        }

        /// <summary>
        /// During a walkthrough drag step for this blob, a valid pointer position is replaced by
        /// the scripted drawback point. An invalid one falls through to normal dragging, but the
        /// trajectory is then drawn with BlobColor.Any and not the blob's own colour.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if(Manager.Playback.playingWalkthrough)
            {
                if (Manager.Playback.overrideInput || Manager.Playback.CurrentStep.isTap) return;
                if (Id != Manager.Playback.currentBlobId) return;

                if (Manager.Playback.ValidateDrawback(_mainCamera.ScreenToWorldPoint(eventData.position)))
                {
                    OnDragInWorld(Manager.Playback.CurrentDrawbackPoint, CurrentColor);
                    return;
                }
            }
            if (Firing.CanBeFired && !_isLandingInCan && _isPointerDown)
            {
                OnDragInWorld(_mainCamera.ScreenToWorldPoint(eventData.position), Manager.Playback.playingWalkthrough ? BlobColor.Any : CurrentColor);
            }
        }

        /// <summary>
        /// Drags within MinDrawDistance of the start point are ignored, unless aiming is already
        /// under way, in which case pulling back that close cancels the aim. The first drag that
        /// lands in a valid zone starts firing and caches the rope collider. Every later drag in a
        /// zone updates the aim through Firing.OnDrag.
        /// </summary>
        public void OnDragInWorld(Vector2 pos, BlobColor trajectoryColor)
        {
            float d = Vector2.Distance(Firing.StartFirePosition, pos);
            if (d > Firing.MinDrawDistance)
            {
                _zone = FiringZone.Instance.PointInsideZone(pos);

                // A point outside every zone leaves the firing state as it was.
                if(_zone != -1)
                {
                    if (!Firing.IsFiring)
                    {
                        Firing.IsFiring = true;
                        // Retreive the collider of the rope shown
                        _currentRopeCollider = _currentRope.GetComponent<Collider2D>();
                    }
                    // Turn arrow in fire position
                    Firing.OnDrag(pos, Anim, _zone, _width, _currentRopeCollider, trajectoryColor);
                }                
            }
            else if (Firing.IsFiring)
            {
                _anim.ButtOffsetY = 0;
                ResetBlob();
            }
        }
        #endregion


        #region Collision Events
        /// <summary>
        /// Nothing is handled once the blob is landing in a can. The goal and mixing cases return
        /// early, but the influence, blender and hazard checks can all run for the same trigger.
        /// </summary>
        public virtual void OnTriggerEnter2D(Collider2D collidedWith)
        {
            if (!_isLandingInCan)
            {
                // Mixing
                if (collidedWith.gameObject.layer == LayerMask.NameToLayer("Blobs") && CurrentColor == BlobColor.Water
                    && collidedWith.gameObject.GetComponent<Colorable>().CurrentColor != BlobColor.Water)
                {
                    // A water blob touching a coloured blob clones that blob at its own position
                    // and rotation, then disables itself, so the water blob is replaced by a copy
                    // of the colour.
                    GameObject mixed = Instantiate(collidedWith.gameObject);
                    mixed.transform.position = transform.position;
                    mixed.transform.rotation = transform.rotation;
                    Disable();
                    return;
                }

                // Entering the goal trigger only marks the landing and turns off the butt
                // collider. The blob is handed to the goal in OnTriggerExit2D.
                if (collidedWith.CompareTag("Goal") && !IsDormant)
                {
                    WalkthroughRecorder.Recorder.Finalize(this);          
                    _isLandingInCan = true;
                    secondaryCollider.gameObject.SetActive(false);
                    return;
                }
                // Influence regions add a one-off impulse, and only to blobs that are off a rope.
                if (collidedWith.gameObject.layer == LayerMask.NameToLayer("InfluenceRegion") && !IsOnRope)
                {
                    Body.AddForce(collidedWith.GetComponent<Influence>().GetInfluence(), ForceMode2D.Impulse);
                }
                if (collidedWith.gameObject.CompareTag("Blender"))
                {
                    WalkthroughRecorder.Recorder.Finalize(this);
                    // The blender can refuse the blob. In that case it neither bounces nor changes
                    // layer.
                    if (collidedWith.gameObject.GetComponent<Blender>().AddBlob(this))
                    {
                        Anim.SetState(BlobAnimationState.Bounce);
                        SetInBlender(true, collidedWith.GetComponent<Blender>().outsideCollider);
                    }
                }
                // Touching a hazard or balloon trigger ends the recording and kills the blob with
                // its splash.
                if (collidedWith.gameObject.layer == LayerMask.NameToLayer("DeathObstacle") ||
                    collidedWith.gameObject.layer == LayerMask.NameToLayer("Balloons"))
                {
                    WalkthroughRecorder.Recorder.Finalize(this);
                    ShowDeath();
                }
            }
        }
        /// <summary>
        /// Collisions are skipped only for the collider stored by IgnoreCollisionWith, and only
        /// while its flag is set. Rope landings happen only from off the rope. A paint gun either
        /// takes the blob or bounces it, then returns. Obstacles bounce or stop the blob, but only
        /// when it is not aiming, and walls and conveyors get extra handling. Hazards kill it.
        /// </summary>
        public virtual void OnCollisionEnter2D(Collision2D collidedWith)
        {
            if(_ignoreNextCollision && collidedWith.collider == _ignoreCollisionWith)
            {
                return;
            }
            if (!_isLandingInCan)
            {
                if (collidedWith.gameObject.CompareTag("Ropes") && !IsOnRope)
                {
                    // Record
                    WalkthroughRecorder.Recorder.Finalize(this);
                    LandedOnRope(collidedWith);
                }
                // A paint gun on the DeathObstacle layer is skipped here and handled as a hazard
                // further down.
                if (collidedWith.gameObject.CompareTag("PaintGun") &&
                    collidedWith.gameObject.layer != LayerMask.NameToLayer("DeathObstacle"))
                {
                    WalkthroughRecorder.Recorder.Finalize(this);
                    PaintGun pg = collidedWith.gameObject.GetComponentInParent<PaintGun>();
                    if (!pg.AddBlob(this))
                    {
                        // Otherwisse bounce
                        CalculateBounce(pg, collidedWith);
                    }
                    return;
                }
                // Runs only on the Obstacle layer, so the wall and conveyor checks below apply
                // only to objects on that layer, after the bounce has already been applied.
                if (!Firing.IsFiring && collidedWith.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
                {
                    CalculateBounce(collidedWith);

                    if (collidedWith.gameObject.tag.Equals("Wall"))
                    {
                        PaintSplashPortal psp;
                        // A wall point inside a paint portal of the blob's own colour lets the
                        // blob through. Every wall overlapping the portal's circle is ignored for
                        // the coroutine's default 0.5 s, and the method returns before any splat
                        // or death.
                        if ((psp = SplatManager.IsInPortalWithColor(collidedWith.contacts[0].point, CurrentColor)) != null)
                        {
                            Collider2D[] cols = Physics2D.OverlapCircleAll(psp.transform.position, psp.Size, LayerMask.GetMask("Obstacle"));
                            foreach(Collider2D col in cols)
                            {
                                if(col.gameObject.CompareTag("Wall"))
                                {
                                    StartCoroutine(IgnoreCollisionWith(col));
                                }
                            }
                            return;
                        }
                        else
                        {
                            // Any other wall hit leaves a splat, or triggers the portal's test,
                            // and then kills the blob.
                            StartCoroutine(HitWall(collidedWith.contacts[0].point, collidedWith.contacts[0].normal, collidedWith.collider));
                            // Record
                            WalkthroughRecorder.Recorder.Finalize(this);
                        }
                    }                      

                   
                    // Conveyors are handled only here, so a conveyor must be on the Obstacle
                    // layer, and the blob must not be aiming, for it to pick the blob up.
                    if (collidedWith.gameObject.CompareTag("Conveyor"))
                    {
                        // Record
                        WalkthroughRecorder.Recorder.Finalize(this);
                        LandedOnConveyor(collidedWith);
                    }
                }

                if (collidedWith.gameObject.layer == LayerMask.NameToLayer("DeathObstacle") ||
                    collidedWith.gameObject.layer == LayerMask.NameToLayer("Balloons"))
                {
                    WalkthroughRecorder.Recorder.Finalize(this);
                    ShowDeath();

                    BaseItem item = collidedWith.gameObject.GetComponent<BaseItem>();
                    // No background splat is made for sponges or for items that draw their own
                    // splat.
                    if (!collidedWith.gameObject.CompareTag("Sponge"))
                    {
                        if (item == null || !item.handlesSplat)
                        {
                            SplatManager.CreateBackgroundSplat(transform.position, collidedWith.contacts[0].normal, CurrentColor);
                        }
                    }

                    // A goal object on a hazard layer stops the build-up audio. The failure sound
                    // plays only while time is slowed or paused.
                    if (collidedWith.gameObject.CompareTag("Goal"))
                    {
                        Manager.Audio.StopBuildUp();
                        if(Time.timeScale < 1) Manager.Audio.PlayFailure();
                    }
                }
            }
        }

        /// <summary>
        /// Leaving a play area plays the offscreen sound even when another play area still contains
        /// the blob. The blob is killed only when no play area remains under it. Leaving the goal
        /// trigger hands the blob to the goal unless the blob is dormant or disabled.
        /// </summary>
        void OnTriggerExit2D(Collider2D collidedWith)
        {
            if(collidedWith.gameObject.CompareTag("PlayArea"))
            {
                Manager.Audio.PlayOffscreenRandom();

                // Check for overlapping play areas
                RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, Vector2.zero, float.PositiveInfinity, LayerMask.GetMask("Default"));
                // A raycast with a zero direction acts as a point test at the blob's position on
                // the Default layer. Any play area found there keeps the blob alive.
                foreach (RaycastHit2D hit in hits)
                {
                    if(hit.collider.gameObject.CompareTag("PlayArea")) return;
                }

                Kill(false);
            }
            if(collidedWith.CompareTag("Goal") && !IsDormant && !Disabled)
            {
                collidedWith.GetComponent<Goal>().BlobInCan(this);
            }
            
        }

        void OnParticleCollision(GameObject other)
        {

            // Particles have no effect while the blob is landing in a can or while this component
            // is disabled.
            if (!_isLandingInCan && enabled)
            {
                if (other.CompareTag("Acid"))
                {
                    ShowDeath();
                }
                // Pipe
                if (!IsOnRope)
                {
                    // Pipe water pushes only blobs that are off a rope. The force (Pipe.force, 0)
                    // is turned by the pipe's parent rotation and applied through Fire as a plain
                    // AddForce with no ignored collider, so the fire sound plays as well.
                    if(other.CompareTag("Water"))
                        Fire((other.transform.parent.rotation * new Vector2(Pipe.force, 0)), null, true);
                }
            }         
        }


        #endregion

        #region Utility
        /// <summary>
        /// Example: a radius of 0.5 on a blob scaled to 0.75 gives 0.375 for both values, and the
        /// same figure is passed to Firing.
        /// </summary>
        void SetDistances()
        {
            _maxDistance = Collider.radius * transform.lossyScale.y;
            _width = Collider.radius * transform.lossyScale.y;
            Firing.SetDistance(_maxDistance);
        }

        /// <summary>
        /// Called on every colour change. It reloads the speed for the new colour, tints both
        /// hands, and switches the object tag between "Water" and "Paint" to match the colour.
        /// </summary>
        public void UpdateValues()
        {
            Speed = BlobValues.GetSpeed(CurrentColor);

            // Change color of hands on blob
            Color handColor = CurrentColor.GetColor();
            HandOne.GetComponent<SpriteRenderer>().color = handColor;
            HandTwo.GetComponent<SpriteRenderer>().color = handColor;

            // Only turn white blob into water
            if (CurrentColor == BlobColor.Water)
            {
                gameObject.tag = "Water";
            }
            else
            {
                gameObject.tag = "Paint";
            }
        }
        /// <summary>
        /// The blob and its butt collider move between the BlobsInBlender and Blobs layers
        /// together. Collision with the blender's outside collider is turned off while the blob is
        /// inside and turned back on when it leaves.
        /// </summary>
        public void SetInBlender(bool isInBlender, Collider2D blender)
        {
            _isInBlender = isInBlender;
            int layer = isInBlender ? LayerMask.NameToLayer("BlobsInBlender") : LayerMask.NameToLayer("Blobs");
            gameObject.layer = layer;
            secondaryCollider.layer = layer;
            // Dormant while the blender holds it, so Update stops moving it; awake once let out.
            IsDormant = isInBlender;
            Physics2D.IgnoreCollision(_collider, blender, isInBlender);
        }

        /// <summary>
        /// Lifts every constraint, including the position and rotation freeze set by FingerDown,
        /// and clears the aiming state.
        /// </summary>
        void UnFreezeBlob()
        {
            IsHeld = false;
            Body.constraints = RigidbodyConstraints2D.None;
            Firing.IsFiring = false;

            //If the button has not been held down, hide the butt
            ShowButt(false);

            _isPointerDown = false;
        }

        /// <summary>
        /// Gravity is turned off and the velocity zeroed so that Update alone moves the blob along
        /// the rope. The waypoints are built from the rope collider and its parent group and also
        /// write TargetRotation. A caught rope starts the catch animation and leaves the blob
        /// unselectable. Otherwise the blob walks at once and its skin is reset.
        /// </summary>
        void SetOnRope(Collider2D ropeCollider, bool catchRope = true)
        {
            Body.gravityScale = 0f;
            IsOnRope = true;
            CanBeSelected = !catchRope;
            Body.velocity = Vector2.zero;
            int layer = LayerMask.NameToLayer("BlobOnRope");
            gameObject.layer = layer;
            secondaryCollider.layer = layer;

            _ropeGroup = ropeCollider.gameObject.GetComponentInParent<BaseGroup>();
            _waypoints.SetWaypoints(ropeCollider, _ropeGroup, movingInDirection, transform, ref TargetRotation);

            Anim.SetState((catchRope) ? BlobAnimationState.CatchRope : BlobAnimationState.Walk);
            if(!catchRope)
            {
                // reset skin if needed
                Anim.Walk(false, true);
            }
        }
        /// <summary>        
        /// For when blob travels over a split
        /// </summary>        
        void SetOnRope(BaseGroup rope, Waypoints waypoints)
        {
            // Unlike the collider overload, it takes the group and a prepared waypoint set as
            // given, leaves CanBeSelected unchanged, and plays the land animation.
            Body.gravityScale = 0f;
            IsOnRope = true;
            Body.velocity = Vector2.zero;
            int layer = LayerMask.NameToLayer("BlobOnRope");
            gameObject.layer = layer;
            secondaryCollider.layer = layer;

            _ropeGroup = rope;
            _waypoints = waypoints;

            Anim.SetState(BlobAnimationState.LandOnRope);
        }

       
        /// <summary>
        /// The walking direction comes from the travel direction in the rope's local space. It is
        /// set without updating waypoints because SetOnRope rebuilds them right after, from the
        /// position FindStartingPositionOn chose.
        /// </summary>
        void LandedOnRope(Collision2D collidedWith)
        {            
            SetDirection(collidedWith.transform.InverseTransformDirection(_dirOfTravel).x, false);
            FindStartingPositionOn(collidedWith);
            // Attempt to set on rope
            SetOnRope(collidedWith.collider);
        }

        /// <summary>
        /// Turns the whole blob so that its up vector follows the reversed contact normal, then
        /// picks the landing position. It raises _freshPhysicsHit so the next Update puts the blob
        /// back at that position.
        /// </summary>
        void FindStartingPositionOn(Collision2D landing)
        {         
            // Turn in oppositie direction of collision to rotate to the surface
            LookInDir(-landing.contacts[0].normal,false, false, true);
      
            /*
             * If we hit the rope when stationary, the contact point is not accurate
             * We don't care where we hit the rope in this case, all that matters is entering the rope
             * So, teleport blob to the start position
             */
            if (_prevFrameVelocity == Vector2.zero)
            {
                transform.position = _ropeHitPosition = _startPosition;
            }
            else
            {
                // If we were moving, we hit the rope for real and don't want to cutoff track
                transform.position = _ropeHitPosition = landing.contacts[0].point;
            }
            // Fix physics hit shenanigans
            _freshPhysicsHit = true;
        }

        /// <summary>
        /// The conveyor is used as the waypoint group, and its direction value sets the walking
        /// direction. Gravity and velocity are zeroed, the blob is placed at the contact, and the
        /// waypoints are built with the extra flag set to true. The first waypoint is then fetched
        /// with force. IsOnRope is not changed here.
        /// </summary>
        void LandedOnConveyor(Collision2D collidedWith)
        {
            // Remove influence of physics                   
            Body.gravityScale = 0f;
            

            // Attempt to set on conveyor
            Conveyor conveyor = collidedWith.gameObject.GetComponentInParent<Conveyor>();
            conveyor.AddBlob(this);
            SetDirection((int)conveyor.direction, true);
            
            Body.velocity = Vector2.zero;

            FindStartingPositionOn(collidedWith);
            _ropeGroup = conveyor;
            _waypoints.SetWaypoints(collidedWith.collider, _ropeGroup, movingInDirection, transform, ref TargetRotation, true);
            GetNextWaypoint(true);
        }
        /// <summary>
        /// When the path has no next point in the current direction, the blob turns around and asks
        /// again, so it bounces back at the end of an open rope. The group's closed flag is passed
        /// through to the lookup. The resulting TargetRotation is applied to the transform each
        /// call.
        /// </summary>
        public Vector2 GetNextWaypoint(bool force = false)
        {
            Waypoint waypoint = _waypoints.GetNextWaypoint(transform, movingInDirection, ref TargetRotation, _ropeGroup.closed, force);
            if(waypoint == null)
            {
                SwitchDirection();
                waypoint = _waypoints.GetNextWaypoint(transform, movingInDirection, ref TargetRotation, _ropeGroup.closed, force);
            }
            transform.rotation = TargetRotation;
            return waypoint.point;
        }

        /// <summary>
        /// A dormant blob has its collider off and a kinematic body, so it neither collides nor
        /// falls, and Update skips it. With setRegistered, it is also removed from or added to the
        /// level manager's blob set.
        /// </summary>
        public void SetDormant(bool isDormant, bool setRegistered = false)
        {
            Collider.enabled = !isDormant;
            Body.isKinematic = isDormant;
            IsDormant = isDormant;
            if (setRegistered)
            {
                if (isDormant)
                    Manager.LevelManager.RemoveBlob(this);
                else
                    Manager.LevelManager.AddBlob(this);
            }
        }

        /// <summary>
        /// StartCoroutine runs IgnoreCollisionWith up to its first yield at once, which sets the
        /// velocity back to PrevFrameVelocity. The velocity change further down runs later and
        /// therefore wins. Leaving the rope restores gravity, so the shot follows a ballistic path.
        /// </summary>
        public void Fire(Vector2 newVelocity, Collider2D ignoreCollisionWith = null, bool isInstant = false, bool ignoreRope = false, bool isRelative = false)
        {
            if (ignoreCollisionWith != null)
            {
                if (!ignoreRope)
                {
                    StartCoroutine(Collider.IgnoreCollisionsFor(ignoreCollisionWith, 1f));
                }
                else
                {
                    // Only ignore for 0.2 seconds
                    StartCoroutine(IgnoreCollisionWith(ignoreCollisionWith, 0.2f));
                }                
            }
            // With neither flag, the velocity is replaced. With isInstant only, a continuous-mode
            // force is added. With isRelative set, a local-space impulse is added whatever
            // isInstant is.
            if (!isInstant && !isRelative)
            {
                Body.velocity = newVelocity;
            }
            else if(!isRelative)
            {
                Body.AddForce(newVelocity);
            }
            else
            {
                Body.AddRelativeForce(newVelocity, ForceMode2D.Impulse);
            }
            RemoveFromRope();
            Firing.IsFiring = false;
            Manager.Audio.PlayFire();
        }

        /// <summary>
        /// The butt collider is shown or hidden and moved to the given local position. Unless
        /// animationOnly is set, showing it while aiming shifts the main collider down by 0.7, and
        /// hiding it centres the collider again.
        /// </summary>
        public void ShowButt(bool show, bool animationOnly = false, Vector2 position = default(Vector2))
        {
            secondaryCollider.SetActive(show);
            secondaryCollider.transform.localPosition = position;

            if (!animationOnly)
            {
                if (show)
                {
                    if (Firing.IsFiring)
                        Collider.offset = new Vector2(0, -0.7f);
                }
                else
                {
                    Collider.offset = Vector2.zero;
                }
            }
        }

        /// <summary>
        /// LookRotation with the blob's forward axis gives a rotation whose up vector faces dir.
        /// For example, dir (1, 0) gives a z angle of 270. The result goes to the whole blob, to
        /// the sprite pivot in local space (identity when dir is zero), or to the pivot in world
        /// space. The sprite flip is set in every case.
        /// </summary>
        public void LookInDir(Vector2 dir, bool flip, bool pivot = false, bool local = true)
        {
            // Just do the rotation
            Vector3 look = Quaternion.LookRotation(transform.forward, dir).eulerAngles;
            look.x = 0;
            if (!pivot)
            {
                transform.rotation = Quaternion.Euler(look);
            }
            else if (local)
            {
                spritePivot.transform.localRotation = dir == Vector2.zero ? Quaternion.identity : Quaternion.Euler(look);
            }
            else
            {
                spritePivot.transform.rotation = Quaternion.Euler(look);
            }
            _renderer.flipX = flip;
        }

        /// <summary>
        /// Undoes the rope state: gravity 1, no constraints, the Blobs layer on both colliders, no
        /// sprite flip, and held cleared, which also updates the animation.
        /// </summary>
        void RemoveFromRope()
        {
            Body.gravityScale = 1f;
            Body.constraints = RigidbodyConstraints2D.None;
            int layer = LayerMask.NameToLayer("Blobs");
            gameObject.layer = layer;
            secondaryCollider.layer = layer;
            _renderer.flipX = false;
            IsOnRope = false;
            IsHeld = false;
        }

        
        /// <summary>
        /// Puts the blob back where and how it stood when grabbed, and resets the animation, hands
        /// and butt collider. Constraints and the held flag are left as they are.
        /// </summary>
        void ResetBlob()
        {
            FiringZone.Instance.HideTrajectory();
            Firing.IsFiring = false;
            // Reset Position
            transform.position = Firing.StartFirePosition;
            transform.rotation = _startRotation;

            _renderer.flipX = false;

            spritePivot.transform.localRotation = Quaternion.identity;

            Anim.SetState(BlobAnimationState.Walk, true);
            Anim.ShowHands(false);
            ShowButt(false);
            
        }

        /// <summary>
        /// Example: input point (0, 0), offset direction (0, 2), flipDir -1 and offset distance 0.5
        /// give the position (0, -0.5). With flipDir -1, the second LookInDir replaces the first,
        /// facing the opposite way with the sprite flipped. The pivot is then turned in world space
        /// towards spinDirection.
        /// </summary>
        public void OrientFiringPosition(Vector2 inputPoint, Vector2 offsetDirection, Vector2 spinDirection, int flipDir, float offsetDistance)
        {
            // Turn to correct angle
            LookInDir(offsetDirection, false, false, true);
            if(flipDir == -1)
            {
                LookInDir(-offsetDirection, true, false, true);
            }
            // Offset if need be
            transform.position = inputPoint + offsetDirection.normalized * flipDir * offsetDistance;
            spritePivot.transform.rotation = Quaternion.LookRotation(transform.forward, spinDirection);
        }

        #region Bouncing
        /// <summary>
        /// Reads the bounce settings from an item component on the object that was hit, if there is
        /// one.
        /// </summary>
        void CalculateBounce(Collision2D obstacle)
        {
            BaseItem bo = obstacle.gameObject.GetComponent<BaseItem>();
            CalculateBounce(bo, obstacle);
            
        }
        /// <summary>
        /// Only a positive bounce factor bounces the blob. A missing item, or a factor of zero or
        /// less, stops it dead.
        /// </summary>
        void CalculateBounce(BaseItem bo, Collision2D obstacle)
        {
            // Do Bounce
            if (bo != null && bo.bounceFactor > 0)
            {
                Bounce(_prevFrameVelocity.magnitude * bo.bounceFactor, obstacle.contacts[0].normal);
            }
            else
            {
                // Stop blob movement
                Body.velocity = Vector2.zero;                
            }
        }
        /// <summary>
        /// Example: a pre-impact velocity of (3, -4) has speed 5, and a factor of 0.5 gives 2.5.
        /// Reflecting off the normal (0, 1) gives (3, 4), which normalised and scaled becomes (1.5,
        /// 2).
        /// </summary>
        void Bounce(float bounce, Vector2 reflectDir)
        {
            Vector2 reflect = Vector2.Reflect(_prevFrameVelocity, reflectDir);
            Body.velocity = reflect.normalized * bounce;
            Body.angularVelocity = 0;
            Anim.SetState(BlobAnimationState.Bounce);
        }
        #endregion

        #region Direction
        /// <summary>
        /// Passes the negated numeric value of the current direction, and SetDirection maps its
        /// sign back onto Left or Right.
        /// </summary>
        public void SwitchDirection()
        {
            SetDirection((int)movingInDirection * -1, true);
        }
        /// <summary>
        /// A positive value selects Left and a negative one Right. Zero leaves the direction
        /// unchanged. With updateWaypoint, the waypoint set is told the new direction.
        /// </summary>
        void SetDirection(float xVelocity, bool updateWaypoint)
        {
            // Works only on non-splitting lines!
            if (xVelocity > 0)
            {
                movingInDirection = Direction.Left;
            }
            else if (xVelocity < 0)
            {
                movingInDirection = Direction.Right;
            }

            if (updateWaypoint)
            {
                _waypoints.UpdateWaypoint(movingInDirection);
            }
        }
        #endregion
        #region Misc
        /// <summary>
        /// A hit inside a portal lets the portal test the blob. Otherwise a non-water blob waits
        /// for the shared IsCreatingSplat flag to clear before making its splat, so only one blob
        /// creates a splat at a time. Water makes no splat. The blob dies in every case.
        /// </summary>
        IEnumerator HitWall(Vector2 point, Vector2 normal, Collider2D collider)
        {
            PaintSplashPortal psp = SplatManager.IsInPortal(point);

            if (psp)
            {
                psp.TestBlob(this, point, normal);
            }
            else if(CurrentColor != BlobColor.Water)
            {
                // Temp fix to prevent too many splats and crashing
                while(SplatManager.IsCreatingSplat)
                {
                    yield return null;
                }
                SplatManager.IsCreatingSplat = true;
                SplatManager.CreatePortalSplat(point, normal, CurrentColor, collider, 1f, 1.2f, -1);
                SplatManager.IsCreatingSplat = false;
            }

            ShowDeath();
        }

        /// <summary>
        /// Remembers the collider so OnCollisionEnter2D skips it, disables physics contact with it,
        /// and restores the pre-impact velocity so the hit costs no speed. Contact is turned back
        /// on after the given time.
        /// </summary>
        IEnumerator IgnoreCollisionWith(Collider2D other, float time = 0.5f)
        {
            _ignoreCollisionWith = other;
            _ignoreNextCollision = true;
            Physics2D.IgnoreCollision(Collider, other, true);
            Body.velocity = PrevFrameVelocity;
            yield return new WaitForSeconds(time);
            _ignoreNextCollision = false;
            Physics2D.IgnoreCollision(Collider, other, false);
        }
        /// <summary>
        /// Does nothing while the blob is landing in a can, so a blob that has reached the goal
        /// cannot die.
        /// </summary>
        public void ShowDeath()
        {
            if(!_isLandingInCan)
            {
                DeathAnim();
                Kill(false);
            }            
        }

        /// <summary>
        /// The splash is placed at the blob, faces its last direction of travel, and takes the
        /// blob's colour. The sound plays only when an audio manager exists.
        /// </summary>
        public override void DeathAnim()
        {
            GameObject splash = Instantiate(deathSplashPrefab);
            splash.transform.position = gameObject.transform.position;
            splash.transform.forward = _dirOfTravel.normalized;
            splash.GetComponent<DeathSplash>().color = CurrentColor;
            if (Manager.Audio) Manager.Audio.PlaySplat();
        }

        /// <summary>
        /// Ends the recording, publishes the destroyed event, and disables the blob, which also
        /// removes it from the level manager.
        /// </summary>
        public void Kill(bool won)
        {
            // Stop Recording
            WalkthroughRecorder.Recorder.Finalize(this);
            // Publish Destroy Event
            PublishDeathEvent(won);
            Disable();
        }
        #endregion
        #endregion

        #region Playback Recording
        /// <summary>
        /// Velocity is stored only when the blob is off a rope. On a rope, the rope collider under
        /// the blob is stored, so the restore can rebuild its waypoints.
        /// </summary>
        public override void AddRecordData()
        {
            base.AddRecordData();
            CurrentBuilder.movingInDirection = movingInDirection;
            CurrentBuilder.isDormant = IsDormant;
            CurrentBuilder.isLandingInCan = _isLandingInCan;
            CurrentBuilder.isOnRope = IsOnRope;
            CurrentBuilder.gravityScale = Body.gravityScale;
            CurrentBuilder.blobSize = Size;
            if(!IsOnRope)
            {
                CurrentBuilder.blobVelocity = Body.velocity;
            }
            else
            {
                CurrentBuilder.ropeSegment = Physics2D.OverlapCircle(transform.position, _width, _ropeLayerMask);
            }
            CurrentBuilder.isInObject = _isInBlender;
        }

        /// <summary>
        /// Size is restored first so the scale and distances are right before anything else.
        /// Dormancy is restored only when the blob was not inside an object. A blob leaving a rope
        /// gets its saved velocity back. A blob back on a rope is released, its animation
        /// coroutines are stopped, and it is set walking on the stored segment as a selectable
        /// blob.
        /// </summary>
        public override void RestoreRecordData()
        {
            base.RestoreRecordData();
            Size = CurrentBuilder.blobSize;
            _isLandingInCan = CurrentBuilder.isLandingInCan;
            movingInDirection = CurrentBuilder.movingInDirection;
            if(IsDormant != CurrentBuilder.isDormant && !CurrentBuilder.isInObject)
            {
                SetDormant(CurrentBuilder.isDormant, true);
            }
            if(!CurrentBuilder.isOnRope)
            {
                if (IsOnRope)
                {
                    RemoveFromRope();
                }
                IsOnRope = CurrentBuilder.isOnRope;
                Body.velocity = CurrentBuilder.blobVelocity;
            }
            Body.gravityScale = CurrentBuilder.gravityScale;
            if(CurrentBuilder.isOnRope && CurrentBuilder.ropeSegment != null)
            {
                UnFreezeBlob();
                Anim.StopAllCoroutines();
                Anim.AnimAllowMovement();
                IsOnRope = CurrentBuilder.isOnRope;
                SetOnRope(CurrentBuilder.ropeSegment, false);
            }
        }

        /// <summary>
        /// Every re-enable registers the blob with the level manager again, matching the removal in
        /// Disable.
        /// </summary>
        public override void ReEnable()
        {
            base.ReEnable();
            Manager.LevelManager.AddBlob(this);
        }

        public override void Disable()
        {
            Manager.LevelManager.RemoveBlob(this);
            base.Disable();
        }

        void PublishDeathEvent(bool won)
        {
            Manager.Events.PublishBlobDestroyedEvent(this);
        }
        #endregion

        /// <summary>
        /// Hides the trajectory when the blob is disabled mid-aim. FiringZone.Instance is checked
        /// first so the call is skipped when no zone exists.
        /// </summary>
        void OnDisable()
        {
            if (_isHeld && FiringZone.Instance)
                FiringZone.Instance.HideTrajectory();
        }

        /// <summary>
        /// Keeps x and y and fixes the depth at -0.001.
        /// </summary>
        public void ManageZIndex()
        {
            Vector3 temp = transform.position;
            temp.z = -0.001f;
            transform.position = temp;
        }
    }
}

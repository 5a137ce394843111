/*
 * Replays a recorded walkthrough for the active scene and records new ones. WalkthroughRecorder
 * builds a Walkthrough from gameplay reports: ReportClick opens a step and freezes time,
 * ReportFire stores the pull point, Finalize or ReportTurn commit the step, and ReportAreaSwap
 * adds a camera move. Playback loads that data from a resource named after the scene, restarts the
 * level, and then walks the steps in order inside a coroutine. For each step it waits for the
 * recorded time, freezes time, shows hand, line and target hints, and then fires or taps the blob
 * itself. Public flags are read every frame so outside input can end or hold a step, and
 * ValidateDrawback checks a player's pull against the recorded trajectory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Extensions;
using Assets.Scripts.Helpers;
using Assets.Scripts.Managers;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Widgets;
using Assets.Scripts.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Walkthrough
{
    public class Playback : MonoBehaviour
    {
        /// <summary>
        /// True from just before the level restarts until the last step ends. Every wait loop in
        /// Play checks it each frame and exits when it is cleared.
        /// </summary>
        public bool playingWalkthrough;
        /// <summary>
        /// Play clears this flag, overrideWalkthrough and hasTapped at the start of each step.
        /// Nothing in this class sets them true, so setting them elsewhere is what ends the
        /// drawback hint early, holds a step, or counts a tap.
        /// </summary>
        public bool skipDrawback;
        public bool overrideWalkthrough;
        /// <summary>
        /// True while Play drives the blob itself: from the start of a step until the finger-down,
        /// and again during the automatic drag.
        /// </summary>
        public bool overrideInput;
        public bool hasTapped;
        /// <summary>
        /// True while Play has set Time.timeScale to 0 for a hint, and cleared again when it
        /// restores 1.
        /// </summary>
        public bool hasTimescaleControl;
        public bool usedWalkthrough;
        /// <summary>
        /// Blob id of the current step. It is set even if the blob later turns out to be a
        /// neighbour chosen by the fallback search.
        /// </summary>
        public int currentBlobId;
        public LineRenderer tutorialLine;
        public Material tutorialLineMat;
        public EdgeCollider2D tutorialLineCollider;
        public LayerMask tutorialLayer;
        public GraphicButton playtestButton;

        public LineRenderer line;
        public Material lineMaterial;
        public SpriteRenderer targetPoint;
        public SpriteRenderer pointOne;
        public Animator pointOneAnim;

        public SpriteRenderer pointTwo;
        public Animator pointTwoAnim;

        public Animator tapDrag;
        public Animator tap;

        private bool _playedDragAnimation;
        private bool _aimingAtPipe;
        private bool _fastTrackSwitch;
        private WalkthroughStep _currentStep;
        private WalkthroughStep _lastStep;
        private Walkthrough _loadedWalkthrough;
        private BaseBlob _blob;

        private Vector2 _tutLineMatOffset;
        private float validDrawDistance = 0.2f;

        private Vector2 _castDir;
        private RaycastHit2D _validateHit;

        private Vector3[] _trajectoryPoints;
        private Vector3[] _currentTrajectoryPoints;

        /// <summary>
        /// Throws if read before Play has reached its first step, because _currentStep is still
        /// null then.
        /// </summary>
        public Vector2 CurrentDrawbackPoint
        {
            get { return _currentStep.pullbackLocation.Vector; }
        }

        public Vector2 CurrentTargetPoint
        {
            get { return _currentStep.targetPoint.Vector; }
        }

        public WalkthroughStep CurrentStep
        {
            get { return _currentStep; }
        }

        public bool AimingAtPipe
        {
            get { return _aimingAtPipe; }
            set { _aimingAtPipe = value; }
        }

        void Start()
        {
            if (playtestButton)
            {
                playtestButton.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            if (playtestButton)
            {
                playtestButton.OnClick -= PlayTest;
            }
        }

        /// <summary>
        /// Sets usedWalkthrough and starts the walkthrough coroutine. A second call while one is
        /// playing returns at once inside StartWalkthrough.
        /// </summary>
        public void PlayWalkthrough(string withMessage = null, string withComicAnimation = null)
        {
            usedWalkthrough = true;
            StartCoroutine(StartWalkthrough(withMessage, withComicAnimation));
        }

        /// <summary>
        /// Loads the walkthrough for the active scene just to read its recorded level time. The
        /// loaded data is kept in _loadedWalkthrough, and 0 is returned when loading fails.
        /// </summary>
        public float GetRecordingTime()
        {
            var levelName = SceneManager.GetActiveScene().name;

            if (Load(levelName, out _loadedWalkthrough))
            {
                return _loadedWalkthrough.levelTime;
            }
            
            CustomLogger.LogError("Walkthrough data does not exist");
            return 0f;
        }

        /// <summary>
        /// Hides every hint object, clears the message and the playback flags, and stops all
        /// coroutines on this component, which ends both StartWalkthrough and Play. Time.timeScale
        /// is left as it is.
        /// </summary>
        public void Interrupt()
        {
            playingWalkthrough = false;
            hasTimescaleControl = false;
            targetPoint.gameObject.SetActive(false);
            tapDrag.gameObject.SetActive(false);
            pointOne.gameObject.SetActive(false);
            tutorialLine.gameObject.SetActive(false);
            pointTwo.gameObject.SetActive(false);
            line.gameObject.SetActive(false);
            tap.gameObject.SetActive(false);
            Manager.LevelManager.levelUI.ShowMessage(false, false);
            StopAllCoroutines();
        }

        IEnumerator StartWalkthrough(string withMessage, string withComicAnimation)
        {
            // Guards against starting a second playback on top of one that is already running.
            if (playingWalkthrough)
            {
                yield break;
            }

            if (withComicAnimation != null)
            {
                // The comic animation is matched by GameObject name. Playback waits frame by frame
                // until it finishes before the level restarts.
                var anim = Manager.MainMenu.comicAnimations.FirstOrDefault(x => x.gameObject.name.Equals(withComicAnimation));
                if (anim)
                {
                    anim.Init(string.Empty, false, true);
                    while (anim.IsPlaying)
                    {
                        yield return null;
                    }
                }
                else
                {
                    CustomLogger.LogError("Comic animation does not exist");
                }
            }

            var levelName = SceneManager.GetActiveScene().name;

            if (Load(levelName, out _loadedWalkthrough))
            {
                // Restarts the level before replay so the recorded times line up with TimeInLevel.
                // playingWalkthrough is set before the wait so that any further start request is
                // ignored in the meantime.
                Manager.LevelManager.OnRetryClick();
                playingWalkthrough = true;
                // Play begins only once the level manager reports that the restarted level can
                // load.
                while (!Manager.LevelManager.CanLoadLevel)
                {
                    yield return null;
                }
                StartCoroutine(Play(withMessage));
            }
            else
            {
                CustomLogger.LogError("Walkthrough data does not exist");
            }

            yield break;
        }

        IEnumerator Play(string withMessage)
        {
            _blob = null;
            // A blank pointer event is reused for every simulated finger release in this playback.
            var ev  = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            var stepCount = 0;

            foreach (var step in _loadedWalkthrough.stepsInWalkthrough)
            {
                if (!playingWalkthrough)
                {
                    yield break;
                }

                skipDrawback = false;
                overrideWalkthrough = false;
                hasTapped = false;
                // The previous step is kept so the fast-track test below can tell whether this
                // area swap directly follows another one.
                _lastStep = _currentStep;
                _currentStep = step;
                currentBlobId = step.blobId;

                // This may be null for steps whose blob is not present, such as area swaps. The
                // else-if at the end of the step handles that case.
                _blob = Manager.LevelManager.BlobsInLevel.FirstOrDefault(x => x.Id == step.blobId);

                overrideInput = true;

                // Only the current step's blob keeps its UI input active, so the player cannot
                // interact with other blobs during the step.
                foreach (var b in Manager.LevelManager.BlobsInLevel)
                {
                    b.uiInput.SetActive(b.Id == _currentStep.blobId);
                }

                // Fast track applies to the first area swap after the player aimed at a pipe. When
                // a blob was found, it skips the wait for the recorded time and uses only a 0.15
                // second pause instead.
                _fastTrackSwitch = step.IsAreaSwap && _aimingAtPipe && (_lastStep == null || !_lastStep.IsAreaSwap);

                // Waits until the level clock reaches the step's recorded time. A step recorded at
                // time 0 runs immediately; for example, a step at 4.2 s waits while TimeInLevel is
                // below 4.2.
                while ((!_fastTrackSwitch || !_blob) && _currentStep.timeInteracted != 0f && _currentStep.timeInteracted - Manager.LevelManager.TimeInLevel > 0f)
                {
                    if (!playingWalkthrough)
                    {
                        yield break;
                    }

                    // If the step's blob was destroyed or deactivated while waiting, it looks for
                    // an active blob with the same id, then for any active blob whose id differs
                    // by at most one. For id 5 that means ids 4, 5 or 6, and input is limited to
                    // whichever blob is found.
                    if (_blob == null || !_blob.gameObject.activeInHierarchy)
                    {
                        if (!_currentStep.IsAreaSwap && !_currentStep.isTap)
                        {
                            _blob = Manager.LevelManager.BlobsInLevel.FirstOrDefault(x => x.Id == step.blobId && x.gameObject.activeInHierarchy);
                            if (!_blob)
                            {
                                _blob = Manager.LevelManager.BlobsInLevel.FirstOrDefault(x => Mathf.Abs(x.Id - step.blobId) < 2 && x.gameObject.activeInHierarchy);
                            }
                            if (_blob)
                            {
                                foreach (var b in Manager.LevelManager.BlobsInLevel)
                                {
                                    b.uiInput.SetActive(b == _blob);
                                }
                            }
                        }
                    }
                    yield return null;
                }

                if (_fastTrackSwitch)
                {
                    yield return new WaitForSeconds(0.15f);
                }

                // Area swaps and taps end any pipe aiming, so the next area swap can fast-track
                // again.
                if (step.IsAreaSwap || step.isTap)
                {
                    _aimingAtPipe = false;
                }

                // The optional message appears only with the first step, and is blank when none
                // was given.
                if (stepCount == 0)
                {
                    Manager.LevelManager.levelUI.SetMessage(withMessage != null ? withMessage : string.Empty);
                    Manager.LevelManager.levelUI.ShowMessage(true, true);
                }

                if (_blob != null)
                {
                    // Moves the blob to the recorded fire position, keeping its depth, so the
                    // replayed shot starts from the same place as the recording.
                    _blob.transform.position = new Vector3(step.fireFrom.x, step.fireFrom.y, _blob.transform.position.z);
                    _blob.FingerDown();
                    overrideInput = false;

                    if (!_currentStep.isTap)
                    {
                        Vector2 calculatedVector = Vector2.zero;
                        // The zone result picks the sign of the blob's fire orientation before the
                        // pull is clamped to the allowed firing angle. ValidateDrawback repeats
                        // the same math for the player's pull.
                        int zone = FiringZone.Instance.PointInsideZone(_currentStep.pullbackLocation.Vector);
                        Firing.ClampFiringAngle(_currentStep.fireFrom.Vector, _currentStep.pullbackLocation.Vector - _currentStep.fireFrom.Vector, zone == 1 ? _blob.Firing.FireZoneOrientation : -_blob.Firing.FireZoneOrientation, Vector2.Distance(_currentStep.pullbackLocation.Vector, _currentStep.fireFrom.Vector), ref calculatedVector);

                        // Turns the clamped pull distance into launch strength. For example, 1.25
                        // units gives (1.25 - 0.75) * 9.5 = 4.75; 0.9 gives 1.425, raised to 3; 2
                        // gives 11.875, capped at 9.5.
                        float vectorLength = (Vector2.Distance(_currentStep.fireFrom.Vector, calculatedVector) - 0.75f) * 9.5f;
                        vectorLength = Mathf.Clamp(vectorLength, 3f, 9.5f);
                        // The launch direction points from the pull point back through the fire
                        // point, opposite the drag, with the length computed above.
                        calculatedVector = (_currentStep.fireFrom.Vector - calculatedVector).normalized * vectorLength;

                        // This trajectory is kept in _trajectoryPoints as the reference that
                        // ValidateDrawback compares against.
                        _trajectoryPoints = FiringZone.Instance.GenerateRoughTrajectory(_currentStep.fireFrom.Vector, calculatedVector, _blob.Width, true);

                        // If no trajectory was produced, reading its Length throws, and the catch
                        // disables the collider. With the collider off, the drawback hint is
                        // skipped and ValidateDrawback accepts any pull.
                        try
                        {
                            tutorialLine.SetVertexCount(_trajectoryPoints.Length);
                            tutorialLine.SetPositions(_trajectoryPoints);
                            tutorialLine.gameObject.SetActive(true);

                            if (_trajectoryPoints == null || _trajectoryPoints.Length < 2)
                            {
                                tutorialLineCollider.enabled = false;
                            }
                            else
                            {
                                tutorialLineCollider.enabled = true;
                                tutorialLineCollider.points = _trajectoryPoints.To2DVector();
                            }
                        }
                        catch
                        {
                            tutorialLineCollider.enabled = false;
                        }
                    }

                    // Freezes game time while the hint shows. For this reason, every hint timer
                    // below advances with unscaled time instead.
                    Time.timeScale = 0f;
                    hasTimescaleControl = true;

                    pointOne.transform.position = _blob.transform.position;
                    pointOne.gameObject.SetActive(true);
                    SetPointActive(1);

                    if (!_currentStep.isTap)
                    {
                        tapDrag.gameObject.SetActive(true);
                        tapDrag.transform.position = _currentStep.fireFrom.Vector;
                        tapDrag.Play("TapDown", -1, 0f);

                        line.SetPosition(0, new Vector3(step.fireFrom.x, step.fireFrom.y, 1f));
                        line.SetPosition(1, new Vector3(step.pullbackLocation.x, step.pullbackLocation.y, 1f));

                        _tutLineMatOffset.x = 0f;
                        // The chained assignment resets both line materials to a zero offset, and
                        // the scroll counter starts from zero again.
                        tutorialLineMat.mainTextureOffset = lineMaterial.mainTextureOffset = Vector2.zero;
                        // The texture repeats four times per world unit of pull, so a pull of 2
                        // units tiles it 8 times.
                        lineMaterial.mainTextureScale = new Vector2(Vector2.Distance(step.fireFrom.Vector, step.pullbackLocation.Vector) * 4f, 1f);
                        line.gameObject.SetActive(true);

                        targetPoint.transform.position = step.targetPoint.Vector;
                        targetPoint.color = _blob.CurrentColor.GetColor();
                        targetPoint.gameObject.SetActive(true);

                        var waitTime = 0f;
                        _playedDragAnimation = false;

                        // Starting the timer at 6 skips the 5 second drawback hint entirely. This
                        // happens when there is no trajectory collider to validate against, or
                        // when the automated tester runs.
                        if (!tutorialLineCollider.enabled || DeveloperTestLevels._automatedTester)
                        {
                            waitTime = 6f;
                        }

                        while (waitTime < 5f && !skipDrawback)
                        {
                            if (!playingWalkthrough)
                            {
                                yield break;
                            }

                            if (!skipDrawback)
                            {
                                // Lerp clamps its factor to 1, so the hand slides from the fire
                                // point to the pull point during the first second and then stays
                                // there. After that second it switches to the TapUp animation
                                // once.
                                tapDrag.transform.position = Vector2.Lerp(_currentStep.fireFrom.Vector, _currentStep.pullbackLocation.Vector, waitTime);
                                if (waitTime > 1f && !_playedDragAnimation)
                                {
                                    _playedDragAnimation = true;
                                    tapDrag.Play("TapUp", -1, 0f);
                                }
                            }

                            // While overrideWalkthrough is set, the timer is held at 0 and the
                            // hand is hidden, so the hint restarts from the beginning when the
                            // flag clears.
                            if (!overrideWalkthrough)
                            {
                                waitTime += GetUnscaledDeltaTime();
                                tapDrag.gameObject.SetActive(true);
                            }
                            else
                            {
                                waitTime = 0f;
                                tapDrag.gameObject.SetActive(false);
                            }

                            // Scrolling the shared offset to the left animates both lines by one
                            // texture unit per unscaled second.
                            _tutLineMatOffset.x -= GetUnscaledDeltaTime();
                            tutorialLineMat.mainTextureOffset = lineMaterial.mainTextureOffset = _tutLineMatOffset;

                            yield return null;
                        }

                        // Holds the step while overrideWalkthrough stays set after the hint loop,
                        // and keeps only the pull line scrolling.
                        while (overrideWalkthrough)
                        {
                            if (!playingWalkthrough)
                            {
                                yield break;
                            }
                            lineMaterial.mainTextureOffset = new Vector2(lineMaterial.mainTextureOffset.x - GetUnscaledDeltaTime(), 0f);
                            yield return null;
                        }

                        tapDrag.gameObject.SetActive(false);
                        pointOne.gameObject.SetActive(false);
                        tutorialLine.gameObject.SetActive(false);
                        pointTwo.gameObject.SetActive(false);
                        line.gameObject.SetActive(false);

                        // If the drawback was not skipped, the walkthrough performs the shot
                        // itself: it drags the blob from the fire point to the pull point over
                        // about one second, waits one second, then releases.
                        if (!skipDrawback)
                        {
                            overrideInput = true;
                            _blob.FingerDown();
                            var dragAmount = 0f;


                            // Starting at 0.9 shortens the automated drag to about a tenth of a
                            // second.
                            if (DeveloperTestLevels._automatedTester)
                            {
                                dragAmount = 0.9f;
                            }
                            

                            while (dragAmount < 1f)
                            {
                                if (!playingWalkthrough)
                                {
                                    yield break;
                                }
                                yield return null;
                                dragAmount += GetUnscaledDeltaTime();
                                _blob.OnDragInWorld(Vector2.Lerp(step.fireFrom.Vector, step.pullbackLocation.Vector, dragAmount), _blob.CurrentColor);
                            }
                            // Collects any star lying on the straight pull segment, because the
                            // simulated drag would not pass through it otherwise.
                            CheckForStarCollect();
                            waitTime = 1f;
                            if (DeveloperTestLevels._automatedTester)
                            {
                                waitTime = 0f;
                            }

                            while (waitTime > 0f)
                            {
                                if (!playingWalkthrough)
                                {
                                    yield break;
                                }
                                waitTime -= GetUnscaledDeltaTime();
                                yield return null;
                            }
                            _blob.FingerReleased(ev);
                            Time.timeScale = 1f;
                            hasTimescaleControl = false;
                            overrideInput = false;
                        }
                        else
                        {
                            // When the player performed the drawback, only time and time control
                            // are restored here.
                            Time.timeScale = 1f;
                            hasTimescaleControl = false;
                        }

                        targetPoint.gameObject.SetActive(false);
                    }
                    else
                    {
                        // The Tap message is shown only once per device, tracked through a
                        // PlayerPrefs flag.
                        if (PlayerPrefs.GetInt("hasShownTap", 0) == 0)
                        {
                            PlayerPrefs.SetInt("hasShownTap", 1);
                            Manager.LevelManager.levelUI.SetMessage("Tap");
                            Manager.LevelManager.levelUI.ShowMessage(true, true);
                        }

                        tap.gameObject.SetActive(true);
                        tap.Play("TapWizard", -1, 0f);
                        tap.transform.position = _currentStep.fireFrom.Vector;
                        var waitTime = 5f;

                        if (DeveloperTestLevels._automatedTester)
                        {
                            waitTime = 0f;
                        }

                        // Waits up to 5 unscaled seconds for the player's tap, or no time at all
                        // under the automated tester. While overrideWalkthrough is set, the
                        // countdown is refilled to 5.
                        while (waitTime > 0f && !hasTapped)
                        {
                            if (!playingWalkthrough)
                            {
                                yield break;
                            }

                            if (!overrideWalkthrough)
                            {
                                waitTime -= GetUnscaledDeltaTime();
                            }
                            else
                            {
                                waitTime = 5f;
                            }

                            yield return null;
                        }

                        // Without a player tap, the tap is simulated by stamping the pointer time
                        // and releasing the finger.
                        if (!hasTapped)
                        {
                            _blob.PointerTime = Time.realtimeSinceStartup;
                            _blob.FingerReleased(ev);
                        }

                        tap.gameObject.SetActive(false);
                        pointOne.gameObject.SetActive(false);
                        Time.timeScale = 1f;
                        hasTimescaleControl = false;
                    }

                    Manager.LevelManager.levelUI.ShowMessage(false, true);
                    yield return null;
                }
                else if (step.IsAreaSwap)
                {
                    // Steps with no matching blob only move the camera. An area swap step moves it
                    // to the recorded area; any other step without a blob is passed over.
                    Manager.InputManager.MoveToPosition(Manager.InputManager.Controller.MoveToArea(step.swapToAreaId), true);
                }
                stepCount++;
            }

            // After the last step the flag is cleared. Because time has been restored, the 14
            // second wait runs on scaled game time.
            playingWalkthrough = false;
            yield return new WaitForSeconds(14);
            // The game-over screen is shown if fewer than three stars were collected or the level
            // was not won.
            if (Manager.LevelManager.CollectedStars < 3 || !Manager.LevelManager.HasWon())
                Manager.LevelManager.StartCoroutine(Manager.LevelManager.DelayAndShowGameOver(false));

            yield break;
        }

        /// <summary>
        /// Enables the animator of point 1 or point 2; any other id disables both.
        /// </summary>
        public void SetPointActive(int pointId)
        {
            pointOneAnim.enabled = pointId == 1;
            pointTwoAnim.enabled = pointId == 2;
        }

        /// <summary>
        /// Casts along the recorded pull, from the fire point toward the pull point and exactly its
        /// length, and collects the first star hit on the Stars layer.
        /// </summary>
        public void CheckForStarCollect()
        {
            _castDir = _currentStep.pullbackLocation.Vector - _currentStep.fireFrom.Vector;
            _validateHit = Physics2D.Raycast(_currentStep.fireFrom.Vector, _castDir, _castDir.magnitude, LayerMask.GetMask("Stars"));
            if (_validateHit)
            {
                _validateHit.transform.GetComponent<LevelStar>().Collect();
            }
        }

        /// <summary>
        /// Checks a player's pull at pos against the recorded shot. On the way, it collects any
        /// star between the fire point and the blob's secondary collider. Tap steps always fail,
        /// and steps without a trajectory collider always pass.
        /// </summary>
        public bool ValidateDrawback(Vector2 pos)
        {
            _castDir = (Vector2)_blob.secondaryCollider.transform.position - _currentStep.fireFrom.Vector;
            _validateHit = Physics2D.Raycast(_currentStep.fireFrom.Vector, _castDir, _castDir.magnitude, LayerMask.GetMask("Stars"));
            if (_validateHit)
            {
                _validateHit.transform.GetComponent<LevelStar>().Collect();
            }
            
            if (_currentStep.isTap)
            {
                return false;
            }

            if (!tutorialLineCollider.enabled)
            {
                return true;
            }
            

            Vector2 calculatedVector = Vector2.zero;
            int zone = FiringZone.Instance.PointInsideZone(pos);
            Firing.ClampFiringAngle(_currentStep.fireFrom.Vector, pos - _currentStep.fireFrom.Vector, zone == 1 ? _blob.Firing.FireZoneOrientation : -_blob.Firing.FireZoneOrientation, Vector2.Distance(pos, _currentStep.fireFrom.Vector), ref calculatedVector);

            float vectorLength = (Vector2.Distance(_currentStep.fireFrom.Vector, calculatedVector) - 0.75f) * 9.5f;
            vectorLength = Mathf.Clamp(vectorLength, 3f, 9.5f);
            calculatedVector = (_currentStep.fireFrom.Vector - calculatedVector).normalized * vectorLength;

            _currentTrajectoryPoints = FiringZone.Instance.GenerateRoughTrajectory(_currentStep.fireFrom.Vector, calculatedVector, _blob.Width, false);
            // Rejects a pull whose trajectory has more than 4 fewer points than the recorded one;
            // for example, 30 recorded points against 25 fails. A longer trajectory passes this
            // test.
            if (_trajectoryPoints.Length - _currentTrajectoryPoints.Length > 4)
            {
                return false;
            }

            // Every point of the player's trajectory must lie within 1.2 units of the tutorial
            // layer, which holds the recorded line's collider, or the pull is rejected.
            foreach (var p in _currentTrajectoryPoints)
            {
                if (Physics2D.OverlapCircle(p, 1.2f, tutorialLayer) == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Hint timers use unscaled time because timeScale is 0 during hints. Returning 0 while
        /// paused freezes every timer that uses this method.
        /// </summary>
        float GetUnscaledDeltaTime()
        {
            if (Manager.LevelManager.isPaused)
            {
                return 0f;
            }
            
            return Time.unscaledDeltaTime;
        }

        /// <summary>
        /// Reads the TextAsset at Resources path Walkthroughs/&lt;trimmed level name&gt; and
        /// deserializes it, returning the deserializer's success flag.
        /// </summary>
        public static bool Load(string levelName, out Walkthrough loadTo)
        {
            return FileSerializer.DeSerialize(Resources.Load(string.Format("Walkthroughs/{0}", levelName.Trim())) as TextAsset,
                SaveMode.Normal, out loadTo);
        }

        void PlayTest(string arg)
        {
            PlayWalkthrough();
        }
    }

    /// <summary>
    /// Recorded data for one level: the completion time and the steps in play order.
    /// </summary>
    [System.Serializable]
    public class Walkthrough
    {
        public float levelTime;
        public string levelName;
        [SerializeField] public List<WalkthroughStep> stepsInWalkthrough;
    }

    /// <summary>
    /// Position stored as two serializable floats, with a cached Vector2 that is not serialized.
    /// </summary>
    [System.Serializable]
    public class WalkthroughPosition
    {
        public float x;
        public float y;
        [System.NonSerialized]
        private Vector2 _vector = Vector2.zero;

        public WalkthroughPosition(Vector2 vector)
        {
            x = vector.x;
            y = vector.y;
        }
        /// <summary>
        /// A zero cache counts as not yet built, so the first read after x and y are set rebuilds
        /// it from them. A position at the origin is simply rebuilt on every read. The setter keeps
        /// the cache and the floats in step.
        /// </summary>
        public Vector2 Vector
        {
            get
            {
                if (_vector == Vector2.zero)
                {
                    _vector = new Vector2(x, y);
                }
                return _vector;
            }
            set
            {
                _vector = value;
                x = _vector.x;
                y = _vector.y;
            }
        }
    }

    /// <summary>
    /// Captures player actions as WalkthroughSteps while recording is active. Each report is
    /// ignored when recording is off.
    /// </summary>
    public class WalkthroughRecorder : MonoBehaviour
    {
        private const string dataPath = "Scenes/Resources/Walkthroughs/";
        /// <summary>
        /// Static access point, set to the last instance that ran Awake.
        /// </summary>
        public static WalkthroughRecorder Recorder;
        public GraphicButton recordButton;
        private bool _recordingActivated;
        private WalkthroughStep _step;
        private Walkthrough _walkthrough;

        public bool RecordingActivated
        {
            get { return _recordingActivated; }
            set { _recordingActivated = value; }
        }

        void Awake()
        {
            Recorder = this;
            if (recordButton)
            {
                recordButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Restarts the level so step times are measured from a fresh start, and begins an empty
        /// walkthrough named after the trimmed scene name.
        /// </summary>
        public void StartRecording()
        {
            Manager.LevelManager.OnRetryClick();
            _walkthrough = new Walkthrough();
            _walkthrough.stepsInWalkthrough = new List<WalkthroughStep>();
            _walkthrough.levelName = SceneManager.GetActiveScene().name.Trim();
            _recordingActivated = true;
        }

        public void StopRecording()
        {
            if (_recordingActivated)
            {
                _recordingActivated = false;
                // The stored level time comes from the level manager's completion time for the
                // current level, not from a clock in this class.
                _walkthrough.levelTime = Manager.LevelManager.LevelCompletionTime(Manager.Data.Player.Progress.CurrentLevel, false);
            }
        }

        public void ReportClick(BaseBlob blob)
        {
            if (!_recordingActivated)
            {
                return;
            }

            // Opens a step at the finger-down and freezes time until the pull is reported. A new
            // click replaces an uncommitted step.
            _step = new WalkthroughStep();
            _step.timeInteracted = Time.timeSinceLevelLoad;
            _step.blobId = blob.Id;
            _step.fireFrom = new WalkthroughPosition(blob.transform.position);
            Time.timeScale = 0f;
        }

        public void ReportFire(BaseBlob blob, Vector2 pos)
        {
            if (!_recordingActivated)
            {
                return;
            }

            // Throws if ReportFire arrives without a prior ReportClick, because _step is null
            // then.
            _step.pullbackLocation = new WalkthroughPosition(pos);
            Time.timeScale = 1f;
        }

        /// <summary>
        /// Commits the open step as a tap, but only for the blob that opened it, and restores time.
        /// </summary>
        public void ReportTurn(BaseBlob blob)
        {
            if (!_recordingActivated || _step == null || blob.Id != _step.blobId)
            {
                return;
            }

            _step.isTap = true;
            _walkthrough.stepsInWalkthrough.Add(_step);
            _step = null;
            Time.timeScale = 1f;
        }

        /// <summary>
        /// Commits the open step with the blob's final position as the target, but only for the
        /// blob that opened it. Time was already restored by ReportFire.
        /// </summary>
        public void Finalize(BaseBlob blob)
        {
            if (!_recordingActivated || _step == null || blob.Id != _step.blobId)
            {
                return;
            }

            _step.targetPoint = new WalkthroughPosition(blob.transform.position);
            _walkthrough.stepsInWalkthrough.Add(_step);
            _step = null;
        }

        /// <summary>
        /// Discards any open step and unfreezes time, even when recording is off.
        /// </summary>
        public void Cancel()
        {
            _step = null;
            Time.timeScale = 1f;
        }

        /// <summary>
        /// Adds a step that only moves the camera. It has no positions or blob, and an area id of 0
        /// would not count as a swap.
        /// </summary>
        public void ReportAreaSwap(int swapToAreaId)
        {
            if (!_recordingActivated)
            {
                return;
            }

            WalkthroughStep step = new WalkthroughStep();
            step.timeInteracted = Time.timeSinceLevelLoad;
            step.swapToAreaId = swapToAreaId;
            _walkthrough.stepsInWalkthrough.Add(step);
        }

        void RecordClicked(string arg)
        {
            if (!_recordingActivated)
            {
                StartRecording();
                recordButton.GetComponentInChildren<Text>().text = "Stop";
            }
            else
            {
                StopRecording();
            }
        }
    }

    /// <summary>
    /// One recorded action: a shot from fireFrom pulled to pullbackLocation and landing at
    /// targetPoint, a tap on a blob, or an area swap. timeInteracted gives the level time at which
    /// it happened.
    /// </summary>
    [System.Serializable]
    public class WalkthroughStep
    {
        public WalkthroughPosition fireFrom;
        public WalkthroughPosition pullbackLocation;
        public WalkthroughPosition targetPoint;
        public int blobId;
        public float timeInteracted;
        public bool isTap;
        public int swapToAreaId;

        /// <summary>
        /// Any nonzero area id marks the step as an area swap, so area 0 can never be a swap
        /// target.
        /// </summary>
        public bool IsAreaSwap
        {
            get
            {
                return swapToAreaId != 0;
            }
        }
    }
}

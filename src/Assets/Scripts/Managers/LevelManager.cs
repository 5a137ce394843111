using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.GameData;
using Assets.Scripts.Items;
using Assets.Scripts.Misc;
using Assets.Scripts.UI;
using Assets.Scripts.Walkthrough;
using LevelCreator;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Managers {

	public class LevelManager : MonoBehaviour {

		private const float FadeSpeed = 2f;
		private const float LerpSpeed = 5f;

		public static bool   isLoadingLevel;

		private bool         _canLoadLevel = true;
		private bool         _gameOver;
		private bool         _isDynamicLevel;
		private bool         _isPerformingAction;
		private bool         _isRetry;
		private int          _startingBlobCount;
		private int          _pointsInLevel;
		private int          _timeAllowedForLevel;
		private int          _collectedStars;
		private int          _obstacleCount;
		private int          _retryAttempts = 1;
		private float        _previousTime;
		private float        _timeLevelWasLoaded;
		private float        _targetTime;
		private LevelTutorial        _levelTutorial;
		private Coroutine    _slowTime;
		private List<Goal> _goals = new List<Goal>();
		private List<BaseBlob> _blobsInLevel = new List<BaseBlob>();

		[HideInInspector]
		public bool     isPaused;
		[HideInInspector]
		public bool     UnlockedTestMode;

		public LevelUI  levelUI;
		private int     _totalExtraBlobs = -1; 

		public bool CanLoadLevel {
			get { return _canLoadLevel; }
			set { _canLoadLevel = value; }
		}

		public int RemainingBlobs {
			get { return _blobsInLevel.Count; }
		}

		/// <summary>
		/// The current score from the number of stars achieved.
		/// </summary>
		public int CurrentScoreFromStars {
			get {
				return (IsDynamicLevel
					? CollectedStars * Scoring.PerStarValue (-1f)
					: CollectedStars * Scoring.PerStarValue (CurrentLevelData.Index));
			}
		}

		/// <summary>
		/// The current score from the time taken to complete the level.
		/// </summary>
		public int CurrentScoreFromTime {
			get {
				return (IsDynamicLevel
					? (int) (Scoring.PerSecondValue (1f) * (120f / LevelCompletionTime (Manager.Data.Player.Progress.CurrentLevel, false)) / 10f) * 10
					: (int) (Scoring.PerSecondValue (CurrentLevelData.Index) * (_timeAllowedForLevel / (float) LevelCompletionTime (Manager.Data.Player.Progress.CurrentLevel, false)) / 10f) * 10);
			}
		}

		/// <summary>
		/// The current score from the number of extra blobs remaining.
		/// </summary>
		public int CurrentScoreFromExtraBlobs {
			get {
				return (IsDynamicLevel
					? RemainingBlobs * Scoring.ExtraBlobValue (-1f)
					: RemainingBlobs * Scoring.ExtraBlobValue (CurrentLevelData.Index));
			}
		}

		/// <summary>
		/// The total score.
		/// </summary>
		public int CurrentScore {
			get { return CurrentScoreFromStars + CurrentScoreFromTime + CurrentScoreFromExtraBlobs; }
		}

		public int HighestNumberOfStars {
			get { return CurrentLevelData.BestNumberOfStars; }
		}

		public LevelData CurrentLevelData {
			// The current level index is clamped into the level table, so an index past the end
			// reads the last level instead of failing.
			get { return Manager.Data.Player.Progress.GetLevel (Mathf.Clamp (Manager.Data.Player.Progress.CurrentLevel, 0, Defaults.LevelsTotal - 1)); }
		}

		/// <summary>
		/// Child scripts can use this property to determine if level has been won.
		/// </summary>
		public bool GameOver {
			get { return _gameOver; }
		}

		/// <summary>
		/// Child scripts should use this property to determine if level is currently loading.
		/// </summary>
		public bool IsPerformingAction {
			get { return _isPerformingAction; }
			set { _isPerformingAction = value; }
		}

		/// <summary>
		/// Child scripts should use this property to determine if the current level load is a retry.
		/// </summary>
		public bool IsRetry {
			get { return _isRetry; }
			set { _isRetry = value; }
		}

		/// <summary>
		/// Gets or sets the collected stars.
		/// </summary>
		public int CollectedStars {
			get { return _collectedStars; }
			set {
				levelUI.UpdateStars (value);
				_collectedStars = value;
			}
		}

		/// <summary>
		/// Gets or sets the list of blobs in level.
		/// </summary>
		public List<BaseBlob> BlobsInLevel {
			get { return _blobsInLevel; }
			set { _blobsInLevel = value; }
		}

		/// <summary>
		/// Gets the time in level.
		/// </summary>
		/// <value>The time in level.</value>
		public float TimeInLevel {
			get { return Time.time - _timeLevelWasLoaded; }
		}

		/// <summary>
		/// Gets or sets the amount of obstacles in the level.
		/// </summary>
		public int ObstacleCount {
			get { return _obstacleCount; }
			set { _obstacleCount = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is a dynamic level.
		/// </summary>
		/// <value><c>true</c> if this instance is dynamic level; otherwise, <c>false</c>.</value>
		public bool IsDynamicLevel {
			get { return _isDynamicLevel; }
			set { _isDynamicLevel = value; }
		}

		#region EventHooks
		// Simple event hooks between game and interface, isolating logic from Monobehaviours

		/// <summary>
		/// Start listening for events.
		/// </summary>
		private void Awake () {
			Manager.Events.OnBlobCreated += OnBlobAdded;
			Manager.Events.OnBlobDestroyed += OnBlobKilled;
		}

		/// <summary>
		/// Stop listening for events.
		/// </summary>
		private void OnDestroy () {
			Manager.Events.OnBlobCreated -= OnBlobAdded;
			Manager.Events.OnBlobDestroyed -= OnBlobKilled;
		}

		#endregion

		#region Level_Loading

		/// <summary>
		/// Run when a level has loaded
		/// </summary>
		private void OnLevelLoaded (bool isMain) {
			_gameOver = false;
			if (isMain) {
				MenuLevelSelector.Init (false);
				Manager.Audio.PlayMenuMusic ();
			} else {
				Manager.Audio.PlayGameMusic ();
			}
			Manager.MainMenu.posters.HideCurrentPoster ();
			isPaused = false;
		}

		/// <summary>
		/// Runs when the game is paused.
		/// </summary>
		public void OnPauseClick () {
			StartCoroutine (Pause (true));
		}

		/// <summary>
		/// Go to the next level in the sequence
		/// </summary>
		public IEnumerator OnNextClick () {
			// These flags apply only when the game is over. A dynamic level sets neither and
			// handles its navigation through the rating panel or the creator menu.
			bool lastLevelOfPack = false;
			bool tryNextLevel = false;

			// If the game isn't over, resume from pause
			if (!_gameOver) {
				yield return UnPause ();
			}
			// else player completed/failed level; continue as normal
			else {
				// stop the level timer from continuing
				Manager.Playback.Interrupt ();

				// Don't proceed to next level if in test mode or loading a creator level
				if (!IsDynamicLevel) {
					// Default level flow
					if ((Manager.Data.Player.Progress.CurrentLevel + 1) < Defaults.LevelsTotal) {
						tryNextLevel = true;
					} else {
						lastLevelOfPack = true;
					}
				}
				// Custom level made by another author
				else {
					// Authors never get a rating prompt for their own level. For another author's
					// level, the rating is asked only once, keyed by level id.
					if (!Manager.AWSManager.CurrentLevelObject_Public.authorId.Equals (Manager.AWSManager.LocalAuthorId)) {
						// Prompt to rate if user's first play
						string key = string.Format ("{0}_StoredRating", Manager.AWSManager.CurrentLevelObject_Public.levelId);
						if (!PlayerPrefs.HasKey (key)) {
							Manager.MainMenu.ShowRatingPanel (Manager.AWSManager.CurrentLevelObject_Public, false);
						} else {
							StartCoroutine (LoadLevel ("LevelCreatorMenu", true));
						}
					} else {
						StartCoroutine (LoadLevel ("LevelCreatorMenu", true));
					}
				}

				// Load next level, return to level selection if at last level
				if (tryNextLevel) {
					// PreviousLevel must be written before CurrentLevel is incremented.
					Manager.Data.Player.Progress.PreviousLevel = Manager.Data.Player.Progress.CurrentLevel;
					Manager.Data.Player.Progress.CurrentLevel++;
					yield return LoadLevel (Manager.Data.Player.Progress.GetLevelScene (Manager.Data.Player.Progress.CurrentLevel), true);
				} else if (lastLevelOfPack) {
					IsPerformingAction = false;
					GoMenu ();
				}
			}
		}

		/// <summary>
		/// Wrapper around <see cref="OnNextClick"/>
		/// </summary>
		public void GoNext () {
			if (!IsPerformingAction) {
				IsPerformingAction = true;
				// Stops any running pause or load coroutine so two level loads cannot overlap.
				StopAllCoroutines ();
				StartCoroutine (OnNextClick ());
			}
		}

		/// <summary>
		/// Refresh the current level based on player data
		/// </summary>
		public void LoadCurrentLevel () {
			IsDynamicLevel = false;
			StartCoroutine (LoadLevel (Manager.Data.Player.Progress.GetLevelScene (Manager.Data.Player.Progress.CurrentLevel), true));
		}

		/// <summary>
		/// Load a level by its scene name
		/// </summary>
		public void LoadLevelByName (string name, bool isDynamic = true) {
			IsDynamicLevel = isDynamic;
			StartCoroutine (LoadLevel (name, true));
		}

		/// <summary>
		/// Navigate back to menu
		/// </summary>
		public void LoadMenu (bool showSelectMenu) {
			StartCoroutine (LoadLevel ("MenuMain", showSelectMenu));
		}

		/// <summary>
		/// Unload the current scene, and load a new one
		/// </summary>
		public IEnumerator LoadLevel (string name, bool showSelectMenu = true) {
			isLoadingLevel	= true;
			_canLoadLevel = false;
			// A new list is created rather than cleared, so blob references from the old scene are
			// dropped before the new scene registers its own.
			_blobsInLevel 	= new List<BaseBlob> ();

			float fadeAmount = Manager.MainMenu.GetFade ();
			float startFade = fadeAmount;


			// Fades out from whatever fade the menu already shows, so a load begun mid-fade never
			// jumps back to clear. Unscaled delta time is used because the time scale may be 0
			// while paused.
			while (fadeAmount < 1f) {
				yield return null;
				fadeAmount += FadeSpeed * Time.unscaledDeltaTime;
				fadeAmount = Mathf.Clamp (fadeAmount, startFade, 1.0f);
				Manager.MainMenu.SetFade (fadeAmount);
			}
				
			// Time is forced to normal before the scene swap so that the fade, the async load and
			// the fixed update below actually advance.
			SetTime (1.0f);

			_goals.Clear ();
			Manager.UndoManager.Clear ();
			ObstacleCount = 0;

			Manager.ReplayManager.StopRecording ();

			AsyncOperation asyncLoad = SceneManager.LoadSceneAsync (name);
			yield return asyncLoad;
			yield return new WaitForFixedUpdate ();
			// After the new scene is in, time is frozen and gravity zeroed, so nothing falls or
			// collides while the intro posters and fold animation play.
			SetTime (0);

			// The gravity is stored here and put back only once the intro animations are done.
			Vector2 grav = Physics2D.gravity;
			Physics2D.gravity = Vector2.zero;
			
			if (name.Equals ("MenuMain")) {
				if (showSelectMenu) {
					Manager.MainMenu.ShowLevelSelector (false);
					MenuLevelSelector.SetPosition ();
				} else {
					Manager.MainMenu.ShowTitle ();
				}
			// Load & init user created level
			} else if (name.Equals ("DynamicLevel")) {

				int mode = PlayerPrefs.GetInt ("LevelCreatorMode", 0);
				if (mode == 0) {
					LevelCreatorUI.Instance.ShowTestUI (true);
				} else if (mode == 1) {
					LevelCreatorUI.Instance.ShowTestUI (false);
					Manager.MainMenu.ShowLevelUI (true, false, true);
				}

				// The blob count is taken after the load so that blobs registered through
				// OnBlobCreated during scene start are counted as the starting blobs.
				_startingBlobCount = _blobsInLevel.Count;
				SetScoreData ();
				_totalExtraBlobs = -1;
				
			} else if (name.StartsWith ("Level_")) {
				// disable level UI if walkthrough is active
				Manager.MainMenu.ShowLevelUI (!Manager.Playback.playingWalkthrough, !Manager.Playback.playingWalkthrough, !Manager.Playback.playingWalkthrough);
				_startingBlobCount = _blobsInLevel.Count;
				SetScoreData ();
				_totalExtraBlobs = -1;
			}

			// Fades back down only to the starting fade value, not to zero, so the clamp holds
			// both loops between startFade and 1.
			while (fadeAmount > startFade) {
				yield return null;
				fadeAmount -= FadeSpeed * Time.unscaledDeltaTime;
				fadeAmount = Mathf.Clamp (fadeAmount, startFade, 1.0f);
				Manager.MainMenu.SetFade (fadeAmount);
			}

			// Anything that is neither a numbered level nor the dynamic level counts as a menu and
			// gets menu music and the level selector init.
			OnLevelLoaded (!(name.StartsWith ("Level_") || name.Equals ("DynamicLevel")));

			while (Manager.MainMenu.posters.IsAnimating) {
				yield return null;
			}

			// Delayed play fold in/out animation
			if (!IsRetry) {
				BackgroundPoster bp = FindObjectOfType<BackgroundPoster> ();
				if (bp && bp.enabled) {
					bp.Init ();
					while (!bp.isFinished) {
						yield return null;
					}
				}
			}

			Physics2D.gravity = grav;
			IsPerformingAction = false;

			// Staggers the idle animations in 0.15 second steps and wraps past 1 second. With
			// eight blobs the offsets are 0, 0.15 ... 1.05, where the eighth wraps to 0 and the
			// count starts again.
			float startTime = 0;
			foreach (BaseBlob b in _blobsInLevel) {
				b.Anim.Anim.enabled = true;
				b.Anim.startTime = startTime; 
				startTime += 0.15f;
				if (startTime > 1.0f) {
					startTime = 0.0f;
				}
			}

			Seesaw[] seesaws = FindObjectsOfType<Seesaw>();

			foreach (Seesaw s in seesaws) {
				s.blob.Anim.Anim.enabled = true;
			}

			SetTime (1);

			_levelTutorial = FindObjectOfType<LevelTutorial> ();
			if (_levelTutorial) {
				_levelTutorial.Init ();
			}

			// Every third retry in a row, that is attempts 3, 6, 9, highlights product button 1.
			// Any load that is not a retry, or a retry during a walkthrough, resets the count to
			// 1.
			if (IsRetry && !Manager.Playback.playingWalkthrough) {
				_retryAttempts++;
				if (_retryAttempts % 3 == 0) {
					levelUI.HighlightProductButton (1, true);
				}
			} else {
				_retryAttempts = 1;
			}

			if (!Manager.Playback.playingWalkthrough) {
				Manager.Playback.usedWalkthrough = false;
			}

			// The retry flag is cleared only after the fold animation check and the retry counter
			// have read it.
			IsRetry = false;

			// record the walkthrough
			if (name.StartsWith ("Level_") || name.Equals ("DynamicLevel")) {
				levelUI.scoreActive = true;
				Manager.ReplayManager.StartRecording ();
			}

			_canLoadLevel = true;
			// The level timer starts only after fades and animations, so TimeInLevel and the time
			// score leave out the loading time.
			_timeLevelWasLoaded = Time.time;

			Pipe[] pipes = FindObjectsOfType<Pipe> ();

			foreach (Pipe p in pipes) {
				p.Play ();
			}

			DeathSprayCans[] cans = FindObjectsOfType<DeathSprayCans> ();

			foreach (DeathSprayCans c in cans) {
				c.StartCans ();
			}

			if (name.StartsWith ("Level_")) {
				// The level selector is told the index before the current one, since reaching this
				// level came from finishing that one.
				MenuLevelSelector.Instance.CheckAnimation (Manager.Data.Player.Progress.CurrentLevel - 1);
			}

			if (DeveloperTestLevels._automatedTester) {
				Manager.Playback.PlayWalkthrough (null, null);
			}

			// This static flag stays true for the whole coroutine. If StopAllCoroutines interrupts
			// a load, it is left set.
			isLoadingLevel = false;
		}

		/// <summary>
		/// Return to main menu, hide ui ever.
		/// </summary>
		public void OnMainMenuClick () {
			PlayerPrefs.SetInt ("LoadLevelSelection", 1);
			Manager.MainMenu.HideLevelUI ();

			if (IsDynamicLevel) {

				// Prompt to rate if user's first play of another author's level
				if (_gameOver && !Manager.AWSManager.CurrentLevelObject_Public.authorId.Equals (Manager.AWSManager.LocalAuthorId)) {
					string key = string.Format ("{0}_StoredRating", Manager.AWSManager.CurrentLevelObject_Public.levelId);
					if (!PlayerPrefs.HasKey (key)) {
						Manager.MainMenu.ShowRatingPanel (Manager.AWSManager.CurrentLevelObject_Public, false);
					} else {
						StartCoroutine (LoadLevel ("LevelCreatorMenu", true));
					}
				}
				// Return to level creator menu
				else {
					StartCoroutine (LoadLevel ("LevelCreatorMenu", true));
				}
			}
			// Load default level navigation
			else {
				StartCoroutine (LoadLevel ("MenuMain"));
			}
		}

		/// <summary>
		/// Wrapper around OnMainMenuClick
		/// </summary>
		public void GoMenu () {
			if (!IsPerformingAction) {
				IsPerformingAction = true;
				Manager.Playback.Interrupt ();
				StopAllCoroutines ();
				OnMainMenuClick ();
			}
		}

		/// <summary>
		/// Reload the current level.
		/// </summary>
		public void OnRetryClick () {
			// A retry is refused while time is being lerped (a scale between 0 and 1), during a
			// running tutorial, during a load or during a walkthrough.
			if (!IsPerformingAction &&
				(Time.timeScale == 1.0f || Time.timeScale == 0.0f) &&
				(_levelTutorial == null || !_levelTutorial.InProgress) &&
			    CanLoadLevel &&
			    !Manager.Playback.playingWalkthrough)
			{
				IsPerformingAction = true;
				IsRetry = true;
				Manager.Audio.StopAll ();
				StopAllCoroutines ();
				StartCoroutine (LoadLevel (SceneManager.GetActiveScene ().name));
			}	
		}

		#endregion

		/// <summary>
		/// Return the amount of stars earned for this level, or zero.
		/// </summary>
		public int GetNumberOfStars (bool useHighestScore = false) {
			return (useHighestScore && !IsDynamicLevel ? HighestNumberOfStars : CollectedStars);
		}

		/// <summary>
		/// Gets the completion time to store.
		/// </summary>
		/// <returns>The completion time to store.</returns>
		public int CurrentLevelCompletionTimeSaved () {
			return LevelCompletionTime (Manager.Data.Player.Progress.CurrentLevel, true);
		}

		/// <summary>
		/// Gets the completion time of specified level.
		/// </summary>
		/// <returns>The completion time.</returns>
		/// <param name="levelId">Level identifier.</param>
		/// <param name="getStored">If set to <c>true</c> get stored.</param>
		public int LevelCompletionTime (int levelId, bool getStored) {
			if (!getStored) {
				return (int) (Time.time - _timeLevelWasLoaded);
			} else {
				return Manager.Data.Player.Progress.GetLevel (levelId).TimeTakenToComplete;
			}
		}

		#region Game_Logic

		/// <summary>
		/// Changes the time scale.
		/// </summary>
		/// <param name="timeValue">Time value.</param>
		/// <param name="lerpTime">If set to <c>true</c> lerp time.</param>
		/// <param name="keepPreviousLerp">If set to <c>true</c> keep previous lerp.</param>
		/// <param name="restorePreviousLerp">If set to <c>true</c> restore previous lerp.</param>
		public void SetTime (float timeValue, bool lerpTime = false, bool keepPreviousLerp = false, bool restorePreviousLerp = false) {
			_targetTime = timeValue;

			if (keepPreviousLerp) {
				// Stores the current scale so that a later restorePreviousLerp call can return to
				// it. Pause passes 0 here, saving the scale from before the pause.
				_previousTime = Time.timeScale;
			}

			if (restorePreviousLerp) {
				// When playback owns the time scale, it is left alone and only the lerp target
				// changes.
				if (!Manager.Playback.hasTimescaleControl) {
					Time.timeScale = _previousTime;
				}
				if (_slowTime != null) {
					StopCoroutine (_slowTime);
				}
				_slowTime = StartCoroutine (SlowTime ());
			} else if (!lerpTime) {
				if (_slowTime != null) {
					StopCoroutine (_slowTime);
				}
				if (!Manager.Playback.hasTimescaleControl) {
					Time.timeScale = timeValue;
				}
			} else {
				if (_slowTime != null) {
					StopCoroutine (_slowTime);
				}
				_slowTime = StartCoroutine (SlowTime ());
			}
		}

		/// <summary>
		/// Uses the product.
		/// </summary>
		public void UseProduct (int index) {
			// Power-ups are blocked during slow motion, loads, tutorials, walkthroughs, game over
			// and while another power-up is active.
			if (_gameOver || 
				isPaused ||
				(_levelTutorial && _levelTutorial.InProgress) ||
                !_canLoadLevel || 
                Manager.Playback.playingWalkthrough ||
                Time.timeScale < 1 ||
                Manager.PowerUpManager.IsActive) {
                return;
            }
				
            string key = Defaults.iapConsumablesNames[index];
            IAPProduct p = Manager.Data.Player.Extras.GetConsumableIAP(key);

			// No of item remaining is zero, goto store
			if (p.Owned == 0 && !DeveloperTestLevels.TestIAPS) {
				StartCoroutine (Pause (false));
				Manager.MainMenu.ShowStore ();
				Manager.MainMenu.store.Init (index);
			}
			else {
				levelUI.HighlightProductButton (-1, true);
				Manager.PowerUpManager.ActivatePowerUp (p.name);
				if (!DeveloperTestLevels.TestIAPS) {
					p.Owned--;
				}
			}
		}

		/// <summary>
		/// Submits the rating data to AWS
		/// </summary>
		public void SubmitRating (int rating) {
			Manager.AWSManager.UpdatePlayerMeta (
				Manager.AWSManager.CurrentLevelObject_Public, 
				rating, 
				0,
				0,
			    CurrentScore
			);
			StartCoroutine (LoadLevel ("LevelCreatorMenu", true));
		}

		/// <summary>
		/// Set number of stars, star order and time to achieve stars
		/// </summary>
		private void SetScoreData () {
			CollectedStars = 0;
			_timeAllowedForLevel = Scoring.GetTimeForLevel (CurrentLevelData.Name);

			_goals = FindObjectsOfType<Goal> ().ToList ();
			CheckForWinningBlob ();
		}

		/// <summary>
		/// Slowly slows the game to 'paused' state, with blurry background and player controls.
		/// </summary>
		/// <returns>void</returns>
		private IEnumerator Pause (bool showPausePanel) {
			if (isPaused || !CanLoadLevel || _gameOver) {
				yield break;
			}
			
			isPaused = true;

			Manager.Audio.StopGameMusic ();

			if (_levelTutorial) {
				_levelTutorial.Pause ();
			}

			// Freezes time while keeping the pre-pause scale for UnPause to restore.
			SetTime (0, false, true);
			
			if (showPausePanel) {
				Manager.MainMenu.posters.ShowPause ();
				while (Manager.MainMenu.posters.IsAnimating) {
					yield return null;
				}
			}
			
			levelUI.scoreActive = false;
		}

		/// <summary>
		/// Returns the game speed to normal, resumed the game, closes the pause panel if it was open
		/// </summary>
		/// <returns>void</returns>
		private IEnumerator UnPause () {
			if (!isPaused) {
				// Even when not paused, the time scale is still restored, so resuming from a
				// slowed state returns to normal speed.
				SetTime (1.0f, false, false, true);
				yield break;
			}
			
			Manager.MainMenu.posters.HideCurrentPoster ();
			while (Manager.MainMenu.posters.IsAnimating) {
				yield return null;
			}
			SetTime (1.0f, false, false, true);
			
			Manager.Audio.PlayGameMusic ();
			
			if (_levelTutorial) {
				_levelTutorial.UnPause ();
			}

			// Clears the action lock that GoNext set before calling OnNextClick.
			IsPerformingAction = isPaused = false;
			levelUI.scoreActive = true;
		}

		/// <summary>
		/// Show the game over screen with level stats
		/// </summary>
		/// <returns>void</returns>
		private IEnumerator ShowGameOver (bool won) {
			// Set again here because the automated tester and other callers may enter without
			// DelayAndShowGameOver.
			_gameOver = true;
			// Colours are copied now, before later blob events can change the list the panel
			// shows.
			BlobColor[] remainingBlobColors = new BlobColor[_blobsInLevel.Count];

			for (int i = 0; i < _blobsInLevel.Count; i++) {
				remainingBlobColors[i] = _blobsInLevel[i].CurrentColor;
			}

			Manager.MainMenu.HideLevelUI ();
			Manager.MainMenu.gameOverPanel.ShowReplayButton (false);

			// Update stars and scores for stored levels
			if (IsDynamicLevel) {
				Manager.Data.Player.Progress.AddPlayedLevelId (
					Manager.AWSManager.CurrentLevelObject_Public.levelId,
					CollectedStars,
					CurrentScore
				);
				Manager.AWSManager.UpdatePlayerMeta (
					Manager.AWSManager.CurrentLevelObject_Public, 
					0, 
					1, 
					(CollectedStars == 3 ? 1 : 0),
					CurrentScore
				);
			} else {
				AnalyticsManager.SendGameOver (Manager.Data.Player.Progress.GetLevel (Manager.Data.Player.Progress.CurrentLevel).Name, won, CurrentScore, Manager.Playback.usedWalkthrough);
			}

			Manager.MainMenu.gameOverPanel.Init (CollectedStars, remainingBlobColors, IsDynamicLevel, (IsDynamicLevel ? -1 : Manager.Data.Player.Progress.CurrentLevel));

			// Delayed play the currently defined game over panel
			if (won) { 
				Manager.Playback.usedWalkthrough = false;
				Manager.MainMenu.posters.ShowGameOverSuccess ();
				while (Manager.MainMenu.gameOverPanel.IsAnimating) {
					yield return null;
				}
			} else {
				Manager.MainMenu.posters.ShowGameOverFailure ();
				while (Manager.MainMenu.posters.IsAnimating) {
					yield return null;
				}
				
				if (Manager.Playback.usedWalkthrough) {
					Manager.Playback.Interrupt ();
					Manager.MainMenu.crapfixPanel.SetActive (true);
					// A failed level played with a walkthrough refunds one tutorial consumable and
					// saves at once.
					Manager.Data.Player.Extras.GetConsumableIAP ("tutorial").Owned++;
					Manager.Data.Save ();
					Manager.Playback.usedWalkthrough = false;
				}
			}

			// Store replay metadata
			if (IsDynamicLevel) {
				Manager.ReplayManager.SetMetaData (0, LevelCompletionTime (0, false), CollectedStars, CurrentScore, RemainingBlobs);

			} else {
				Manager.ReplayManager.SetMetaData (int.Parse (CurrentLevelData.Number), LevelCompletionTime (CurrentLevelData.Index, true), CollectedStars, CurrentScore, RemainingBlobs);
			}
				
			Manager.Playback.usedWalkthrough = false;

			// load level for quick success panel
			if (DeveloperTestLevels._automatedTester) {
				DeveloperTestLevels.LoadNextLevelAuto ( true );
			}

			// The short wait lets the final moments be recorded before recording stops.
			yield return new WaitForSeconds (0.5f);
			// stop recording buffer in mgr
			Manager.ReplayManager.StopRecording ();
			Manager.MainMenu.gameOverPanel.ShowReplayButton (Manager.ReplayManager.HasRecording);
		}

		/// <summary>
		/// Add a new blob to the game
		/// </summary>
		public void AddBlob (BaseBlob blob) {
			// Duplicates are ignored, so a blob raised twice is counted once in RemainingBlobs and
			// the extra blob score.
			if (_blobsInLevel.Contains (blob)) {
				return;
			}
			_blobsInLevel.Add (blob); 
			CheckForWinningBlob ();
		}

		/// <summary>
		/// Removes the blob.
		/// </summary>
		/// <param name="blob">Blob.</param>
		public void RemoveBlob (BaseBlob blob) {
			if (!_blobsInLevel.Contains (blob)) {
				return;
			}
			_blobsInLevel.Remove (blob);
			CheckForWinningBlob ();
		}

		/// <summary>
		/// Determines whether all goals in level have been won by player
		/// </summary>
		public bool HasWon () {
			return _goals.All (x => x._hasWon);
		}
		#endregion

		/// <summary>
		/// Handles the blob added event.
		/// </summary>
		/// <param name="blob">Blob.</param>
		private void OnBlobAdded (BaseBlob blob) {
			AddBlob (blob);
		}

		/// <summary>
		/// Handles the blob killed event.
		/// </summary>
		/// <param name="blob">Blob.</param>
		private void OnBlobKilled (BaseBlob blob) {
			_blobsInLevel.Remove (blob);

			// Win means every goal is won. With no goals at all, All returns true, so the level
			// counts as won.
			bool hasWon = _goals.All (x => x._hasWon);

			if (_blobsInLevel.Count == 0 || hasWon) {
				// Skipped during a load, so blobs destroyed while a scene unloads do not trigger
				// game over.
				if (_canLoadLevel) {

					if (hasWon) {
						SetLevelCompleted ();
					}

					StartCoroutine (DelayAndShowGameOver (hasWon));
				}
			}

			if (!hasWon) {
				CheckForWinningBlob ();
			}
		}

		/// <summary>
		/// Raises the level complete event.
		/// </summary>
		private void SetLevelCompleted () {

			// store the previous level as this level
			Manager.Data.Player.Progress.PreviousLevel = Manager.Data.Player.Progress.CurrentLevel;

			// add our completed score
			Manager.Data.Player.Progress.SetLevelCompleted (
				Manager.Data.Player.Progress.CurrentLevel,
				Manager.LevelManager.RemainingBlobs - 1,
				Manager.LevelManager.LevelCompletionTime (Manager.Data.Player.Progress.CurrentLevel, false),
				Manager.LevelManager.CollectedStars);

			WalkthroughRecorder.Recorder.StopRecording ();
		}

		/// <summary>
		/// Check if current blob matches any goals, and lights them up if they are
		/// </summary>
		private void CheckForWinningBlob () {
			foreach (Goal g in _goals) {
				// White goals never get a spotlight. Other goals light only while some blob matches
				// their colour.
				if (g.CurrentColor == BlobColor.White) {
					g.ShowSpotlight (false);
					continue;
				}

				g.ShowSpotlight (false);
				foreach (BaseBlob b in _blobsInLevel) {
					if (b.CurrentColor == g.CurrentColor) {
						g.ShowSpotlight (true);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Manages the Time system to make effects such as slowmo
		/// </summary>
		/// <returns>void</returns>
		private IEnumerator SlowTime () {
			// Runs until the scale exactly equals the target. MoveTowards lands exactly on it,
			// reaching it from 1 to 0 in 0.2 unscaled seconds at a lerp speed of 5.
			while (Time.timeScale != _targetTime) {
				if (!Manager.Playback.hasTimescaleControl) {
					Time.timeScale = Mathf.MoveTowards (Time.timeScale, _targetTime, LerpSpeed * Time.unscaledDeltaTime);
				}
				yield return null;
			}
		}

		/// <summary>
		/// Shows the game over screen
		/// </summary>
		public IEnumerator DelayAndShowGameOver (bool won) {
			// Guards against several blob deaths in the same moment each starting a game over.
			if (_gameOver) {
				yield break;
			}

			// stop the level timer as tutorial replay follows game over immediately
			Manager.Playback.Interrupt ();

			_gameOver = true;
			IsPerformingAction = true;
			levelUI.scoreActive = false;

			Manager.InputManager.ResetPosition (false);

			yield return new WaitForSeconds (won ? Defaults.GameWonDelay : Defaults.GameLostDelay);
			int mode = PlayerPrefs.GetInt ("LevelCreatorMode", 0);
			// In creator mode 0 a dynamic level shows the creator's test result UI instead of the
			// game over panel. A pass there needs a win with all 3 stars.
			if (!IsDynamicLevel || mode != 0) {
				StartCoroutine (ShowGameOver (won));
				while (Manager.MainMenu.posters.IsAnimating) {
					yield return null;
				}
			} else if (IsDynamicLevel) {
				// Show level creator test UI & level submission UI if applicable
				if (won && CollectedStars == 3) {
					LevelCreatorUI.Instance.ShowSuccess ();
				} else {
					LevelCreatorUI.Instance.ShowFailure ();
				}
			}

			IsPerformingAction = false;
		}

		private void OnApplicationPause(bool sendingPause) {
			if (!sendingPause) {
				// Auto-pause on return to the app applies only to scenes with build index above 4,
				// and only when the game is running normally.
				if (SceneManager.GetActiveScene ().buildIndex > 4 && 
					!isPaused && 
					Time.timeScale == 1.0f && 
					!_isPerformingAction && 
					_canLoadLevel && 
					!_gameOver) {
					StartCoroutine (Pause (true));
				}
			}
		}
	}
}

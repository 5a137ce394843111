/*
 * Holds a player's saved state (a name, per-level progress and consumable extras) along with plain
 * records for leaderboard rows and tags. PlayerData, PlayerProgress, LevelData and PlayerExtras
 * derive from NotifyPropertyChanged. Its SetValue overloads write a field and raise one shared
 * static event only when the value actually changes. PlayerProgress keeps one LevelData per level
 * up to Defaults.LevelsTotal, records best results when a level is completed, and then calls
 * Manager.Data.Save. Every write to IAPProduct.Owned also saves and refreshes the product buttons
 * through Manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Assets.Scripts.Managers;
using Assets.Scripts.Enums;
using Assets.Scripts.Misc;

namespace Assets.Scripts.GameData
{
	[System.Serializable]
	public class PlayerData : NotifyPropertyChanged
	{
		private string			_name;
		private string			_previousName;

		public PlayerProgress	Progress;
		public PlayerExtras		Extras;

		public PlayerData()
		{
			// The player starts with a placeholder name and an empty previous name, and the
			// Progress and Extras constructors fill in the level list and the consumables.
			_name				= "PlayerName";
			_previousName		= string.Empty;
			Progress			= new PlayerProgress();
			Extras				= new PlayerExtras();
		}

		public string Name
		{
			get { return _name; }
			// Uses ordinal string equality, so assigning the same text raises no event, while a
			// change of case does.
			set { SetValue (ref _name, value); }
		}

		public string PreviousName
		{
			get { return _previousName; }
			set { SetValue (ref _previousName, value); }
		}
	}

	/// <summary>
	/// A plain record with no change notification; the empty constructor leaves the counts at 0 and
	/// TimeTaken at DateTime.MinValue.
	/// </summary>
	[System.Serializable]
	public class PlayerCurrent
	{
		public int			Flings;
		public int			RemainingBlobs;
		public DateTime		TimeTaken;

		public PlayerCurrent()
		{}
	}

	public class LeaderboardPlayer
	{
		public string	Name;
		public long		TimeTaken;
		public long		Rank;
		public int		Flings;
		public int		Remaining;

		public LeaderboardPlayer()
		{
			Name		= string.Empty;
			TimeTaken	= 0L;
			Rank		= 0L;
			Flings		= 0;
			Remaining	= 0;
		}

		/// <summary>
		/// Flings and remaining default to 0, so a three-argument call gives the same values for
		/// those two as the parameterless constructor.
		/// </summary>
		public LeaderboardPlayer(string name, long timeTaken, long rank, int flings = 0, int remaining = 0)
		{
			Name		= name;
			TimeTaken	= timeTaken;
			Rank		= rank;
			Flings		= flings;
			Remaining	= remaining;
		}
	}

	public class LeaderboardTags
	{
		public LeaderboardTags()
		{
			Flings			= 0;
			RemainingBlobs	= 0;
		}

		public LeaderboardTags(int flings, int remaining)
		{
			Flings			= flings;
			RemainingBlobs	= remaining;
		}

		public int Flings { get; set; }

		public int RemainingBlobs { get; set; }
	}

	[System.Serializable]
	public class NotifyPropertyChanged
	{
		public delegate void PropertyChangedEvent();
		/// <summary>
		/// Being static, this single event is shared by every instance of every subclass, and
		/// handlers get no arguments, so a subscriber cannot tell which object or property changed;
		/// static members are also not part of any instance's serialized data.
		/// </summary>
		public static event PropertyChangedEvent OnPropertyChanged;

		public NotifyPropertyChanged()
		{}

		/// <summary>
		/// Each overload follows the same rule: assign and notify only when default equality says
		/// the value differs, so repeated identical writes are silent.
		/// </summary>
		protected void SetValue(ref string field, string value)
		{
			if (!EqualityComparer<string>.Default.Equals (field, value))
			{
				field = value;
				Notify ();
			}
		}

		protected void SetValue(ref int field, int value)
		{
			if (!EqualityComparer<int>.Default.Equals (field, value))
			{
				field = value;
				Notify ();
			}
		}

		/// <summary>
		/// float.Equals treats NaN as equal to NaN, so writing NaN twice in a row notifies only
		/// once.
		/// </summary>
		protected void SetValue(ref float field, float value)
		{
			if (!EqualityComparer<float>.Default.Equals (field, value))
			{
				field = value;
				Notify ();
			}
		}

		protected void SetValue(ref bool field, bool value)
		{
			if (!EqualityComparer<bool>.Default.Equals (field, value))
			{
				field = value;
				Notify ();
			}
		}

		protected void SetValue(ref LevelStatus field, LevelStatus value)
		{
			if (!EqualityComparer<LevelStatus>.Default.Equals (field, value))
			{
				field = value;
				Notify ();
			}
		}

		private void Notify()
		{
			// With no subscribers, a change is stored without any further effect.
			if (OnPropertyChanged != null)
				OnPropertyChanged ();
		}
	}

	[System.Serializable]
	public class PlayerProgress : NotifyPropertyChanged
	{
		private int					_currentLevelIndex;
		private int					_previousLevelIndex;
		private List<LevelData>		_levels;
		/// <summary>
		/// Entries for levels identified by a string id, built with the parameterless LevelData
		/// constructor and matched by Name rather than by position.
		/// </summary>
		private List<LevelData>		_levelCreatorIds;

		public PlayerProgress()
		{
			_levels				= new List<LevelData> ();
			_levelCreatorIds	= new List<LevelData>();
			// Both lists are empty at this point, so this adds LevelsTotal fresh entries, with
			// only the first unlocked.
			VerifyLevelCount ();
			_currentLevelIndex	= 0;
			_previousLevelIndex	= 0;
		}

		public int CurrentLevel
		{
			get { return _currentLevelIndex; }
			set { SetValue (ref _currentLevelIndex, value); }
		}

		public int PreviousLevel
		{
			get { return _previousLevelIndex; }
			set { SetValue (ref _previousLevelIndex, value); }
		}

		/// <summary>
		/// Appends missing entries from the current count upward and keeps existing progress; for
		/// example, 80 saved levels with a total of 100 adds indices 80–99 and returns false. It
		/// returns true when nothing was added, and it never trims a longer list.
		/// </summary>
		public bool VerifyLevelCount()
		{
			// Older saves may lack this list.
			if (_levelCreatorIds == null)
				_levelCreatorIds = new List<LevelData>();
			//Player data is older than the total levels on a device, ensure we have the right lists of levels
			if (_levels.Count < Defaults.LevelsTotal)
			{
				for(int i = _levels.Count; i < Defaults.LevelsTotal; i++)
					_levels.Add (new LevelData(i));
				return false;
			}else
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the position of the first entry whose status is Unlocked. If there is none, it
		/// returns the last index, or −1 for an empty list.
		/// </summary>
		public int GetHighestUnlockedLevel()
		{
			int index = 0;
			foreach (var item in _levels)
			{
				if (item.Status == LevelStatus.Unlocked)
				{
					return index;
				}
				index++;
			}
			return index-1;
		}

		/// <summary>
		/// Requires an index inside the level list, since GetLevel returns null beyond it.
		/// </summary>
		public bool HasBeenAnimated(int index)
		{
			return GetLevel (index).HasBeenAnimated;
		}

		public LevelData GetLevel(int index)
		{
			// Only the upper bound is checked, so a negative index throws from the List indexer.
			if(index < _levels.Count)
				return _levels [index];
			return null;
		}

		/// <summary>
		/// Keeps the best star count and the larger totalScore, which is stored in
		/// TimeTakenToComplete. A first play creates the entry, and every call saves.
		/// </summary>
		public void AddPlayedLevelId(string levelId, int starCount, int totalScore)
		{
			var levelData = _levelCreatorIds.FirstOrDefault (x => x.Name.Equals (levelId));
			if (levelData != null)
			{
				if (levelData.BestNumberOfStars < starCount)
					levelData.BestNumberOfStars = starCount;
				
				if (levelData.TimeTakenToComplete < totalScore)
					levelData.TimeTakenToComplete = totalScore;
			}else
			{
				levelData = new LevelData ();
				levelData.Name = levelId;
				levelData.BestNumberOfStars = starCount;
				levelData.TimeTakenToComplete = totalScore;
				_levelCreatorIds.Add (levelData);
			}
			Manager.Data.Save ();
		}

		public int GetStarCountFromLevel(string levelId)
		{
			var levelData = _levelCreatorIds.FirstOrDefault (x => x.Name.Equals (levelId));
			// A level id that has never been played counts as 0 stars.
			if (levelData == null)
				return 0;
			return levelData.BestNumberOfStars;
		}

		public bool HasPlayed(string levelId)
		{
			return _levelCreatorIds.Exists (x => x.Name.Equals (levelId));
		}

		public string GetLevelScene(int index)
		{
			if(index < _levels.Count)
				return _levels [index].Name;
			return null;
		}

		/// <summary>
		/// With the default −1, returns the high score from Manager.AWSManager.CurrentLevelMeta.
		/// Otherwise it rebuilds a score from stored bests as stars × per-star value, plus the time
		/// bonus, plus remaining blobs × per-blob value.
		/// </summary>
		public int GetBestScore(int index = -1)
		{
			int bestScore = 0;
			if (index > -1)
			{
				// The per-star and per-second values are those of the level at index.
				int scoringLevel = _levels [index].Index;
				bestScore += Scoring.PerStarValue (scoringLevel) * _levels [index].BestNumberOfStars;

				int timeScore = Scoring.PerSecondValue (scoringLevel);
				float secondDuration = Scoring.GetTimeForLevel(_levels [index].Name);
				int timeTaken = _levels[index].TimeTakenToComplete;
				// Rounds the time bonus down to a multiple of 10. Example: per-second value 50,
				// par 60 s, taken 40 s gives 50*1.5/10 = 7.5, truncated to 7, then 70. A level never
				// completed stores a time of 0 and gets no time bonus.
				if (timeTaken > 0)
					bestScore += (int)((timeScore*(secondDuration/timeTaken))/10f)*10;

				bestScore += Scoring.ExtraBlobValue (scoringLevel) * _levels [index].BlobsRemainingUponCompletion;
			}else
				bestScore = Manager.AWSManager.CurrentLevelMeta.highScore;
			return bestScore;
		}

		/// <summary>
		/// Requires index &lt; level count: only the status update checks the bound, and the
		/// best-result updates below index directly.
		/// </summary>
		public void SetLevelCompleted(int index, int blobsRemaining, int timeTaken, int numberOfStars)
		{
			if (index < _levels.Count)
				_levels [index].Status = LevelStatus.Completed;

			int nextIndex = index + 1;
			if (nextIndex < _levels.Count)
			{
				// Rewards fire only on the first unlock, because an already unlocked or completed
				// next level skips the switch.
				if (_levels [nextIndex].Status == LevelStatus.Locked)
				{
					_levels [nextIndex].Status = LevelStatus.Unlocked;
					switch (nextIndex)
					{
					case 19:
						// The += goes through the Owned setter, which saves and refreshes the
						// product buttons straight away.
						Manager.Data.Player.Extras.GetConsumableIAP ("undo").Owned += 3;
						break;
					case 21:
						Manager.MainMenu.ShowLevelCreatorPrompt (true);
						break;
					case 49:
						Manager.Data.Player.Extras.GetConsumableIAP ("undo").Owned += 3;
						break;
					case 79:
						Manager.Data.Player.Extras.GetConsumableIAP ("undo").Owned += 3;
						break;
					case 99:
						Manager.Data.Player.Extras.GetConsumableIAP ("undo").Owned += 3;
						break;
					}
				}
			}

			if (blobsRemaining > _levels [index].BlobsRemainingUponCompletion)
				_levels [index].BlobsRemainingUponCompletion = blobsRemaining;

			if (numberOfStars > _levels [index].BestNumberOfStars)
				_levels [index].BestNumberOfStars = numberOfStars;
			
			// A stored 0 means the level was never completed, so any time replaces it. Otherwise
			// only a faster time does; for example, a stored 45 stays when 50 is reported.
			if (timeTaken < _levels [index].TimeTakenToComplete || _levels [index].TimeTakenToComplete == 0)
				_levels [index].TimeTakenToComplete = timeTaken;

			// Saves again after the best values change, since those updates do not save on their
			// own.
			Manager.Data.Save ();
		}

		public bool HasLevelSplat(int index)
		{
			if (index < _levels.Count)
				return _levels [index].SplatIndex >= 0;
			return false;
		}

		/// <summary>
		/// An out-of-range index is ignored, and this method does not save.
		/// </summary>
		public void SetLevelSplat(int index, int splat, float rotation)
		{
			if (index < _levels.Count)
			{
				_levels [index].SplatIndex = splat;
				_levels [index].SplatRotation = rotation;
			}
		}
	}

	[System.Serializable]
	public class LevelData : NotifyPropertyChanged
	{
		string	_name;
		string	_number;
		int		_index;
		int		_splatIndex;
		int 	_blobsRemainingUponCompletion;
		int		_timeTakenToComplete;
		int 	_bestNumberOfStars;
		float	_splatRotation;
		bool	_hasBeenAnimated;


		LevelStatus	_status;

		public LevelData(int index)
		{
			// For example, index 0 gives Name "Level_001", an unlocked status and a Number offset
			// by LevelsStartIndex. D3 pads to at least three digits, so index 999 gives
			// "Level_1000".
			_number 			= (index + Defaults.LevelsStartIndex).ToString ();
			_name				= "Level_" + (index + 1).ToString ("D3");
			_index				= index;

			_splatIndex			= -1;
			_splatRotation		= 0f;
			if (index == 0)
				_status			= LevelStatus.Unlocked;
			else
				_status			= LevelStatus.Locked;
		}

		/// <summary>
		/// Leaves every field at its default: null name and number, Index 0, SplatIndex 0 and the
		/// enum's zero status.
		/// </summary>
		public LevelData()
		{}

		public string Name
		{
			get { return _name; }
			// Writes straight to the field and bypasses SetValue, so renaming raises no event;
			// Number and Index have no setters.
			set { _name = value; }
		}
		public string Number
		{
			get { return _number; }
		}

		public int		Index
		{
			get { return _index; }
		}

		public int SplatIndex
		{
			get { return _splatIndex; }
			set { SetValue (ref _splatIndex, value); }
		}

		public float SplatRotation
		{
			get { return _splatRotation; }
			set { SetValue (ref _splatRotation, value); }
		}

		public LevelStatus		Status
		{
			get { return _status; }
			set { SetValue (ref _status, value); }
		}

		public bool		HasBeenAnimated
		{
			get { return _hasBeenAnimated; }
			set { SetValue (ref _hasBeenAnimated, value); }
		}

		public int	BlobsRemainingUponCompletion
		{
			get { return _blobsRemainingUponCompletion; }
			set { SetValue (ref _blobsRemainingUponCompletion, value); }
		}

		public int TimeTakenToComplete
		{
			get { return _timeTakenToComplete; }
			set { SetValue (ref _timeTakenToComplete, value); }
		}

		public int BestNumberOfStars
		{
			get { return _bestNumberOfStars; }
			set { SetValue (ref _bestNumberOfStars, value); }
		}
	}

	[System.Serializable]
	public class PlayerExtras : NotifyPropertyChanged
	{
		private List<IAPProduct>	_consumableProducts;
		private int					_rateUsWhen;
		private int					_rateUsLaterClicks;
		private bool				_hasRatedUs;
		private int					_shopWarningSequence;
		private int					_shopWarningFragile;
		private bool				_hasPassedSelf;
		private bool				_hasPassedFriend;
		private bool				_hasWatchedVideo;
		private bool				_hasRewardedNothing;

		public PlayerExtras()
		{
			Verify ();
		}

		public int RateUsWhen
		{
			get { return _rateUsWhen; }
			set { SetValue (ref _rateUsWhen, value); }
		}

		public int RateUsLaterClicks
		{
			get { return _rateUsLaterClicks; }
			set { SetValue (ref _rateUsLaterClicks, value); }
		}

		public bool HasRatedUs
		{
			get { return _hasRatedUs; }
			set { SetValue (ref _hasRatedUs, value); }
		}

		/// <summary>
		/// Creates the list if it is missing and adds an IAPProduct for each name in
		/// Defaults.iapConsumablesNames that has no match. Returns false if anything was added.
		/// Products whose names are no longer in the defaults are kept.
		/// </summary>
		public bool Verify()
		{
			var found = true;
			if (_consumableProducts == null)
				_consumableProducts = new List<IAPProduct> ();

			foreach (var item in Defaults.iapConsumablesNames)
			{
				if (_consumableProducts.FirstOrDefault (x => x.name.Equals(item)) == null)
				{
					_consumableProducts.Add (new IAPProduct(item));
					found = false;
				}
			}
			return found;
		}

		public IAPProduct GetConsumableIAP(string name)
		{
			// Returns null when no product has that name.
			return _consumableProducts.FirstOrDefault (x => x.name.Equals(name));
		}
	}

	[System.Serializable]
	public class IAPProduct
	{
		public string name;
		/// <summary>
		/// Kept private but marked SerializeField so that Unity still stores the count.
		/// </summary>
		[SerializeField]
		private int owned;

		public IAPProduct(string newName)
		{
			name = newName;
			owned = Defaults.StartingIAPAmount;
		}

		public int Owned
		{
			get { return owned; }
			// Every write, even of an unchanged value, marks the data dirty, saves and refreshes
			// the product buttons, so it relies on Manager.LevelManager.levelUI being available.
			set
			{ 
				owned = value;
				Manager.Data.IsDirty = true;
				Manager.Data.Save ();
				Manager.LevelManager.levelUI.UpdateProductButtons ();
			}
		}
	}
}

/*
 * Fills one level card in the level list and handles its buttons. Init fills the title, author,
 * dates, play count, completion rate, rating, stars and thumbnail, starts the high-score cycle,
 * and stores the level data. Every click handler then works from that stored data, so Init must
 * run before any of them. The thumbnail loads in the background and arrives through SetThumb.
 * While the level has a high score, FlipScores fades the plays, name and score panels in turn.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using Assets.Scripts.Managers;
using UnityEngine.UI;

namespace LevelCreator{
	public class PanelLevel : MonoBehaviour {

		public bool isLocal;
		public bool isPublished;

		public Text txtTitle;
		public Text txtAuthor;
		public Text txtDateCreated;
		public Text txtDateEdited;
		public Text txtRating;
		public Text txtPlayedNumber;
		public Text txtCompletionPercentage;
		public Text txtHighScoreValue;
		public Text txtHighScoreName;
		public Image ratingImage;
		public Image thumb;
		public CanvasGroup playsPanel;
		public CanvasGroup highNamePanel;
		public CanvasGroup highScorePanel;

		public Sprite rating0;
		public Sprite rating1;
		public Sprite rating2;
		public Sprite rating3;
		public Sprite rating4;
		public Sprite rating5;

		public Color rating1Color;
		public Color rating2Color;
		public Color rating3Color;
		public Color rating4Color;
		public Color rating5Color;

		public GameObject btnReport;

		public GameObject[] starObjects;
		public GameObject[] filledStars;

		private LevelCreationData _levelInfo;
		public LevelCreationData LevelInfo{
			get{ return _levelInfo; }
			set{ _levelInfo = value; }
		}

		public void Init(LevelCreationData levelInfo){
			// Both are read before any field is assigned; _levelInfo is set only near the end of
			// Init.
			int rating = levelInfo.RatingMode;
			string name = levelInfo.levelName;

			TextInfo txtInfo = new CultureInfo("en-US",false).TextInfo;
			name = txtInfo.ToTitleCase (name);

			// Long names are cut to 17 characters plus "...", which makes 20. A 25-character name
			// ends up 20 characters long.
			if (name.Length > 20) {
				name = name.Substring(0, 17) + "...";
			}
			txtTitle.text = name;

			if (txtAuthor) {
				txtAuthor.text = txtInfo.ToTitleCase(levelInfo.authorName);
			}

			if (txtDateCreated) {
				txtDateCreated.text = "Created: " + levelInfo.createDate.ToShortDateString();
			}

			if (txtDateEdited) {
				txtDateEdited.text = "Edited: " + levelInfo.modifiedDate.ToShortDateString();
			}

			if (txtPlayedNumber) {
				txtPlayedNumber.text = levelInfo.plays.ToString ();
			}

			if (txtCompletionPercentage) {
				// The float cast keeps the division from truncating to zero, and the result is
				// then truncated. With 8 plays and 3 completions, 0.375 × 100 gives 37%. With zero
				// plays it shows 0% and nothing is divided.
				int percentage = levelInfo.plays > 0 ? (int)(((float)levelInfo.completions / levelInfo.plays) * 100) : 0;
				txtCompletionPercentage.text = string.Format("{0}%", percentage);
			}

			UpdateRating (rating);

			if (txtHighScoreName != null) {
				// Starts with only the plays panel visible. Without a high score it stays that way
				// and no cycle runs.
				playsPanel.alpha = 1;
				highNamePanel.alpha = 0;
				highScorePanel.alpha = 0;

				if (levelInfo.highScore > 0) {
					txtHighScoreName.text = txtInfo.ToTitleCase(levelInfo.highScoreName);
					txtHighScoreValue.text = levelInfo.highScore.ToString ();

					StartCoroutine (FlipScores ());
				}
			}

			if (thumb) {
				// Keeps the image invisible until SetThumb receives a usable texture.
				thumb.color = Color.clear;
				if (isLocal) {
					LevelSerializer.GetLocalThumb (levelInfo.levelId, isPublished, SetThumb);
				} else {
					Manager.AWSManager.GetLevelThumb (levelInfo.levelId, SetThumb);
				}
			}

			// Stars show only for levels the player has played, and only when filledStars has
			// exactly three entries. With 2 stars, the first two filled stars show and the third
			// is hidden.
			if (Manager.Data.Player.Progress.HasPlayed (levelInfo.levelId) && starObjects != null && filledStars != null && filledStars.Length == 3) {
				int stars = Manager.Data.Player.Progress.GetStarCountFromLevel (levelInfo.levelId);
				for (int i = 0; i < starObjects.Length; i++) {
					starObjects [i].SetActive (true);
				}
				for (int i = 0; i < 3; i++) {
					filledStars [i].SetActive (i < stars);
				}
			}

			_levelInfo = levelInfo;

			// The "{levelId}_Reported" key is the one OnReportClick writes, so a level reported
			// earlier shows no report button.
			if (PlayerPrefs.GetInt (string.Format ("{0}_Reported", _levelInfo.levelId), 0) == 1 && btnReport) {
				btnReport.SetActive (false);
			}
		}

		public void UpdateRating(int rating){
			// The number's colour comes from rating1Color to rating4Color for ratings 1 to 4. Any
			// other value, 0 included, uses rating5Color.
			if (txtRating) {
				txtRating.text = rating.ToString ();
				if (rating == 1) {
					txtRating.color = rating1Color;
				} else if (rating == 2) {
					txtRating.color = rating2Color;
				} else if (rating == 3) {
					txtRating.color = rating3Color;
				} else if (rating == 4) {
					txtRating.color = rating4Color;
				} else {
					txtRating.color = rating5Color;
				}
			}
			if (ratingImage) {
				// Ratings 0 to 4 pick their own sprite; any other value uses rating5.
				if (rating == 0) {
					ratingImage.sprite = rating0;
				} else if (rating == 1) {
					ratingImage.sprite = rating1;
				} else if (rating == 2) {
					ratingImage.sprite = rating2;
				} else if (rating == 3) {
					ratingImage.sprite = rating3;
				} else if (rating == 4) {
					ratingImage.sprite = rating4;
				} else {
					ratingImage.sprite = rating5;
				}
			}
			// With rating 0 the number is hidden only when both the text and the image exist,
			// leaving the rating0 sprite to show it; a later rating shows it again.
			if (txtRating && ratingImage) { 
				txtRating.gameObject.SetActive (rating != 0);
			}
		}

		private void SetThumb(Texture2D loadedTexture){
			// A null texture, or one 160 pixels wide or narrower, leaves the thumbnail clear.
			// Otherwise a fixed 169×300 region from the bottom-left corner becomes the sprite.
			if (loadedTexture != null && loadedTexture.width > 160) {
				thumb.color = Color.white;
				thumb.sprite = Sprite.Create (loadedTexture, new Rect (0, 0, 169, 300), new Vector2 (0.5f, 0.5f), 100);
			}
		}

		public void OnPlayClick(){
			// Stores mode 1 in PlayerPrefs; OnEditClick stores mode 0.
			PlayerPrefs.SetInt ("LevelCreatorMode", 1);
			LevelCreatorMenu.Instance.StartCoroutine (LevelCreatorMenu.Instance.SetLoading ());
			Manager.AWSManager.CurrentLevelMeta = _levelInfo;
			Manager.AWSManager.GetPublicLevelObject (_levelInfo.levelId, true);
		}

		public void OnRateClick(){
			// Rating is offered only for levels the player has already played.
			if (Manager.Data.Player.Progress.HasPlayed (_levelInfo.levelId)) {
				Manager.MainMenu.ShowRatingPanel (_levelInfo, true);
			}
		}

		public void OnShareClick(){
			LevelCreatorMenu.Instance.sharePanel.Init (_levelInfo.levelId, _levelInfo.levelName);
		}

		public void OnReportClick(){
			// Stored under the key Init checks, so the button stays hidden on later visits.
			PlayerPrefs.SetInt (string.Format("{0}_Reported", _levelInfo.levelId), 1);
			Manager.AWSManager.ReportLevel (_levelInfo.levelId);
			btnReport.SetActive (false);
		}

		public void OnEditClick(){
			PlayerPrefs.SetString ("LevelCreatorFile", "AWS");
			PlayerPrefs.SetInt ("LevelCreatorMode", 0);
			LevelCreatorMenu.Instance.StartCoroutine (LevelCreatorMenu.Instance.SetLoading ());
			Manager.AWSManager.GetPrivateLevelObject (_levelInfo.levelId, false);
		}

		public void OnDeleteClick(){
			LevelCreatorMenu.Instance.StartCoroutine (LevelCreatorMenu.Instance.SetLoading ());
			// RemoveCard runs as the callback once deletion finishes. It drops the card's data and
			// hides the loading panel that SetLoading showed.
			Manager.AWSManager.DeleteAll (_levelInfo.levelId, RemoveCard);

		}

		public void RemoveCard(){
			LevelCreatorMenu.Instance.RemoveLevelData (_levelInfo.levelId);
			LevelCreatorMenu.Instance.loadingPanel.SetActive (false);
		}

		/// <summary>
		/// Restarts the cycle only when the level has a high score, the same condition Init uses.
		/// </summary>
		public void RestartScoreFlip(){
			if (txtHighScoreName != null) {
				if (_levelInfo.highScore > 0) {
					StartCoroutine (FlipScores ());
				}
			}
		}

		/// <summary>
		/// Runs forever: plays panel for 3 seconds, then it fades out, the name fades in and holds
		/// 3 seconds, the name gives way to the score, which holds 3 seconds, and the plays panel
		/// returns. Each fade lasts about one second. Fades step by unscaled delta time, so they do
		/// not depend on the time scale.
		/// </summary>
		IEnumerator FlipScores(){
			playsPanel.alpha = 1;
			highNamePanel.alpha = 0;
			highScorePanel.alpha = 0;
			while (true) {
				yield return new WaitForSeconds (3);

				float amt = 1.0f;
				while (amt > 0.0f) {
					amt -= Time.unscaledDeltaTime;
					playsPanel.alpha = Mathf.Clamp (amt, 0.0f, 1.0f);
					yield return null;
				}
				amt = 0;
				while (amt < 1.0f) {
					amt += Time.unscaledDeltaTime;
					highNamePanel.alpha = Mathf.Clamp (amt, 0.0f, 1.0f);
					yield return null;
				}
				yield return new WaitForSeconds (3);

				amt = 1.0f;
				while (amt > 0.0f) {
					amt -= Time.unscaledDeltaTime;
					highNamePanel.alpha = Mathf.Clamp (amt, 0.0f, 1.0f);
					yield return null;
				}
				amt = 0;
				while (amt < 1.0f) {
					amt += Time.unscaledDeltaTime;
					highScorePanel.alpha = Mathf.Clamp (amt, 0.0f, 1.0f);
					yield return null;
				}

				yield return new WaitForSeconds (3);
				amt = 1;
				while (amt > 0.0f) {
					amt -= Time.unscaledDeltaTime;
					highScorePanel.alpha = Mathf.Clamp (amt, 0.0f, 1.0f);
					yield return null;
				}
				amt = 0.0f;
				while (amt < 1.0f) {
					amt += Time.unscaledDeltaTime;
					playsPanel.alpha = Mathf.Clamp (amt, 0.0f, 1.0f);
					yield return null;
				}
			}
		}

	}
}

using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace LevelCreator
{
	/// <summary>
	/// The creator menu: the player's own levels, the published ones to discover (newest, most
	/// played today, this week and of all time) and a search by name, as level cards; a new
	/// level; and the player's creator name, asked for once.
	/// </summary>
	public class LevelCreatorMenu : MonoBehaviour
	{
		private const float CardHeight = 320f;

		public static LevelCreatorMenu Instance;

		public PanelLevel myLevelPrefab;
		public PanelLevel discoverLevelPrefab;
		public RectTransform myLevelsContent;
		public RectTransform discoverContent;
		public GameObject loadingPanel;
		public SharePanel sharePanel;
		public GameObject usernamePanel;
		public GameObject usernameTaken;
		public InputField usernameInput;
		public InputField searchInput;

		public List<LevelCreationData> CreateLevels = new List<LevelCreationData>();
		public List<LevelCreationData> DiscoverLevels = new List<LevelCreationData>();
		public List<LevelCreationData> SearchResults = new List<LevelCreationData>();
		public List<GameObject> GeneratedDiscoverPanels = new List<GameObject>();

		private readonly List<GameObject> _myPanels = new List<GameObject>();

		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			// The creator menu takes over the screen from the main menu panels.
			Manager.MainMenu.HideAll();
			// StartCoroutine runs the coroutine up to its first yield at once, so the loading
			// panel shows before the query starts.
			StartCoroutine(SetLoading());
			// The name panel shows only when no name exists; the player's levels load only once
			// one does.
			Manager.AWSManager.GetUsername(found =>
			{
				loadingPanel.SetActive(false);
				usernamePanel.SetActive(!found);
				if (found)
				{
					ShowMyLevels();
				}
			});
		}

		public IEnumerator SetLoading()
		{
			loadingPanel.SetActive(true);
			yield break;
		}

		public void OnUsernameSubmit()
		{
			Manager.AWSManager.TrySetUsername(usernameInput.text, ok =>
			{
				// The taken message shows on rejection and hides on success.
				usernameTaken.SetActive(!ok);
				if (ok)
				{
					// Reads the name back, so the levels saved from now on carry it.
					Manager.AWSManager.GetUsername(found =>
					{
						usernamePanel.SetActive(false);
						ShowMyLevels();
					});
				}
			});
		}

		public void ShowMyLevels()
		{
			// Emptied before the query; Fill shows whatever the list holds when the query
			// completes.
			CreateLevels.Clear();
			StartCoroutine(SetLoading());
			Manager.AWSManager.QueryCreate(done =>
			{
				loadingPanel.SetActive(false);
				Fill(myLevelsContent, myLevelPrefab, CreateLevels, _myPanels);
			});
		}

		/// <summary>
		/// 0 the newest, 1 the most played today, 2 this week, 3 of all time.
		/// </summary>
		public void ShowDiscover(int kind)
		{
			DiscoverLevels.Clear();
			StartCoroutine(SetLoading());
			System.Action complete = () =>
			{
				loadingPanel.SetActive(false);
				Fill(discoverContent, discoverLevelPrefab, DiscoverLevels, GeneratedDiscoverPanels);
			};
			// Any kind other than 0 to 2 gives all time.
			switch (kind)
			{
				case 0: Manager.AWSManager.QueryPublishedMostRecent(true, complete); break;
				case 1: Manager.AWSManager.QueryPublishedMostPopularToday(true, complete); break;
				case 2: Manager.AWSManager.QueryPublishedMostPopularWeek(true, complete); break;
				default: Manager.AWSManager.QueryPublishedMostPopularAllTime(true, complete); break;
			}
		}

		public void OnSearchClick()
		{
			SearchResults.Clear();
			StartCoroutine(SetLoading());
			Manager.AWSManager.SearchByName(searchInput.text, false, found =>
			{
				loadingPanel.SetActive(false);
				// Search results replace the discover cards, using the same card list.
				Fill(discoverContent, discoverLevelPrefab, SearchResults, GeneratedDiscoverPanels);
			});
		}

		private static void Fill(RectTransform content, PanelLevel prefab, List<LevelCreationData> levels, List<GameObject> panels)
		{
			// The old cards are destroyed before the new ones are built; Destroy takes effect at
			// the end of the frame.
			foreach (GameObject old in panels)
			{
				Destroy(old);
			}
			panels.Clear();
			// Height fits the cards, e.g. 4 levels make 1280 units.
			content.sizeDelta = new Vector2(content.sizeDelta.x, levels.Count * CardHeight);
			for (int i = 0; i < levels.Count; i++)
			{
				PanelLevel card = Instantiate(prefab, content, false);
				// The card is named by levelId so RemoveLevelData can find it by name.
				card.name = levels[i].levelId;
				var rt = (RectTransform)card.transform;
				rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 1f);
				// Card centres fall at 160, 480, 800 and so on below the top.
				rt.anchoredPosition = new Vector2(0f, -(i + 0.5f) * CardHeight);
				card.Init(levels[i]);
				panels.Add(card.gameObject);
			}
		}

		public void RemoveLevelData(string levelId)
		{
			CreateLevels.RemoveAll(l => l.levelId.Equals(levelId));
			DiscoverLevels.RemoveAll(l => l.levelId.Equals(levelId));
			foreach (List<GameObject> panels in new[] { _myPanels, GeneratedDiscoverPanels })
			{
				// FindAll copies the matches, so removing from panels does not change the list
				// being walked; destroyed panels are skipped.
				foreach (GameObject panel in panels.FindAll(p => p && p.name.Equals(levelId)))
				{
					panels.Remove(panel);
					Destroy(panel);
				}
			}
		}

		/// <summary>
		/// A downloaded level opens to play, or in the editor.
		/// </summary>
		public void OnLevelObjectLoaded(bool isPlay)
		{
			loadingPanel.SetActive(false);
			Manager.LevelManager.LoadLevelByName(isPlay ? "DynamicLevel" : "LevelCreator");
		}

		public void OnCreateClick()
		{
			// 0 opens the editor; LevelSerializer's Awake reads this key, where 1 plays the public
			// level.
			PlayerPrefs.SetInt("LevelCreatorMode", 0);
			// With no private level, LevelSerializer starts a new one.
			Manager.AWSManager.CurrentLevelObject_Private = null;
			Manager.LevelManager.LoadLevelByName("LevelCreator");
		}

		public void OnBackClick()
		{
			Manager.LevelManager.LoadMenu(false);
		}
	}
}

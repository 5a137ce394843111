/*
 * Keeps one menu canvas alive across scene loads and switches named CanvasSwitcher panels on and
 * off. Most Show methods call HideAll and then ShowPanel with a fixed name, so only one panel
 * stays visible; ShowOptions and ShowStore skip HideAll and open over whatever is already showing.
 * The class also sets the alpha of a fade overlay and plays comic animations once the player's
 * progress is high enough.
 */
using System;
using System.Linq;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.UI {
	public class MenuParent : MonoBehaviour {
		public MenuTitle menuTitle;
		public CanvasSwitcher[] panels;

		public RatingWindow ratingPanel;
		public GameObject crapfixPanel;
		public GameObject loginError;
		public GameObject creatorPrompt;

		public GameOverPanel gameOverPanel;
		public StoreUI store;
		public Image fadeImage;
		public Posters posters;
		public ComicAnimation[] comicAnimations;

		public InputDelegate inputDelegatePanel;


		Canvas _canvas;


		private void Awake() {
			_canvas = GetComponent<Canvas>();

			// The menu object survives scene changes, so every scene shares these panels.
			DontDestroyOnLoad(gameObject);

			Input.multiTouchEnabled = false;
		}


		public void Init(){
			ShowTitle();
		}
		


		void Update() {
			// After a scene load the canvas can lose its world camera. This check runs every frame
			// until a camera is assigned, and it only assigns one while build index 1 is the
			// active scene.
			if (!_canvas.worldCamera) {
				if (SceneManager.GetActiveScene().buildIndex == 1) {
					_canvas.worldCamera = Camera.main;
				}
			}
		}


		#region show / hide

		public void ShowTitle() {
			HideAll();

			ShowPanel("Title");
		}


		/// <summary>
		/// When hideOthers is false, the panels already showing stay visible under the level
		/// selector.
		/// </summary>
		public void ShowLevelSelector(bool hideOthers = true) {
			
			if(hideOthers) {
				HideAll();
			}

			ShowPanel("LevelSelector");

		}

		
		public void ShowOptions() {
			 
			ShowPanel("Options");
		}
		
		
		
		public void ShowStore() {

			ShowPanel("Store");
		}

        public void ShowLeaderboard() {
			HideAll();
			ShowPanel("Leaderboard");
        }

        public void ShowRatingPanel(LevelCreator.LevelCreationData lcd, bool isFromCard) {
			ratingPanel.Init(lcd, isFromCard);
        }

        public void ShowLevelCreatorPrompt(bool show) {
			creatorPrompt.SetActive(show);
        }

		/// <summary>
		/// The product buttons are refreshed and the power-up flags are passed to the level UI
		/// before it is shown.
		/// </summary>
		public void ShowLevelUI(params bool[] enabledPowerups) {
			HideAll();
			Manager.LevelManager.levelUI.UpdateProductButtons();
			Manager.LevelManager.levelUI.SetPowerUpsEnabled(enabledPowerups);
			ShowPanel("LevelUI");
		}

        public void ShowLevelCreatorMenu() {
			SceneManager.LoadScene("LevelCreatorMenu");
        }


        public void HideLevelUI() {
			HidePanel("LevelUI");
        }

        /// <summary>
        /// Shows the panel.
        /// </summary>
        /// <param name="name">Name.</param>
        public GameObject ShowPanel(string name) {
			// Panels are matched by exact, case-sensitive name, and the first match in array order
			// is used. First throws if no panel has that name.
			CanvasSwitcher panel = panels.First(x => x.panelName.Equals(name));
			panel.Show();
			return panel.gameObject;
		}

		/// <summary>
		/// Hides the panel.
		/// </summary>
		/// <param name="name">Name.</param>
		public GameObject HidePanel(string name) {
			CanvasSwitcher panel = panels.First(x => x.panelName.Equals(name));
			panel.Hide();
			return panel.gameObject;
		}
		
		/// <summary>
		/// Color is a struct, so the method copies it, changes only the alpha and assigns it back.
		/// For example, 0.5 makes the overlay half transparent.
		/// </summary>
		public void SetFade(float percentage) {
			Color tempColor = fadeImage.color;
			tempColor.a = percentage;
			fadeImage.color = tempColor;
		}
		
		public float GetFade() {
			return fadeImage.color.a;
		}

		public void HideAll() {
			foreach( CanvasSwitcher p in panels) {
				p.Hide();
			}
		}
		#endregion
		



		public void OnHideCrapFixClick() {
			crapfixPanel.SetActive(false);
		}

		public void OnHideLoginError() {
			loginError.SetActive(false);
		}

		public void OnPlayComicClick(string name) {
			switch (name) {
				case "GardenAnimation":
					// The comic does not play until the highest unlocked level reaches the
					// threshold: at 20 GardenAnimation returns here, at 21 it plays. Names not
					// listed here always play.
					if (Manager.Data.Player.Progress.GetHighestUnlockedLevel() < 21) {
						return;
					}
					break;
				case "HouseAnimation":
                    if (Manager.Data.Player.Progress.GetHighestUnlockedLevel() < 51) {
                        return;
                    }
					break;
				case "StreetAnimation":
                    if (Manager.Data.Player.Progress.GetHighestUnlockedLevel() < 81) {
                        return;
                    }
					break;
				case "FactoryAnimation":
                    if (Manager.Data.Player.Progress.GetHighestUnlockedLevel() < 101) {
                        return;
                    }
					break;
			}

			PlayComic(name, true);
		}


		public void PlayComic(string name, bool force) {
			// The comic is matched by its GameObject name. FirstOrDefault returns null when
			// nothing matches.
			ComicAnimation comic = comicAnimations.FirstOrDefault(x => x.gameObject.name.Equals(name));
			comic.Init(string.Empty, false, force);
		}
	}
}

/*
 * Builds the level-select grid lazily from Defaults.LevelsTotal and refreshes each button's lock,
 * stars and highlight from the player's progress whenever Init runs. Other code reaches it through
 * the static Instance set in Awake, so the static calls do nothing until a selector has woken.
 * CheckAnimation only records which level to highlight; the next animated Init shows that
 * highlight and then clears it.
 */
namespace Assets.Scripts.UI
{
    using System.Collections.Generic;
    using Enums;
    using GameData;
    using Managers;
    using UI.Widgets;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The level-select screen: a button for each level with its lock and best stars from the
    /// player's progress. An unlocked level's button loads it; the level just opened by a win is
    /// highlighted once.
    /// </summary>
    public class MenuLevelSelector : MonoBehaviour
    {
        /// <summary>
        /// Buttons per row; with 5 columns, level index 7 sits in row 1, column 2.
        /// </summary>
        private const int Columns = 5;
        /// <summary>
        /// Distance in canvas units between button centres, used both for the content size and for
        /// each button's position.
        /// </summary>
        private const float ButtonSpacing = 150f;

        public static MenuLevelSelector Instance;

        public GraphicButton levelButtonPrefab;
        public RectTransform content;
        public ScrollRect scroll;

        private readonly List<GraphicButton> _buttons = new List<GraphicButton>();
        /// <summary>
        /// Index of the level whose button plays its animation on the next animated refresh; -1
        /// means none.
        /// </summary>
        private int _animateLevel = -1;

        private void Awake()
        {
            Instance = this;
        }

        public static void Init(bool animate)
        {
            if (Instance)
            {
                Instance.UpdateButtons(animate);
            }
        }

        public static void SetPosition()
        {
            if (Instance)
            {
                Instance.ScrollToCurrentLevel();
            }
        }

        /// <summary>
        /// Called with the level before the one starting: its opening is animated once, the next
        /// time the selector shows.
        /// </summary>
        public void CheckAnimation(int levelIndex)
        {
            // A negative index, meaning there is no previous level, gives no level, so nothing is
            // marked.
            LevelData level = levelIndex >= 0 ? Manager.Data.Player.Progress.GetLevel(levelIndex) : null;
            if (level != null && !level.HasBeenAnimated)
            {
                // The flag lives in the progress data, so each level's opening is queued for
                // highlighting only once.
                level.HasBeenAnimated = true;
                _animateLevel = levelIndex + 1;
            }
        }

        private void CreateButtons()
        {
            // Rounds up: 23 levels in 5 columns give (23 + 4) / 5 = 5 rows, so the content is 750
            // by 750 units.
            int rows = (Defaults.LevelsTotal + Columns - 1) / Columns;
            content.sizeDelta = new Vector2(Columns * ButtonSpacing, rows * ButtonSpacing);
            for (int i = 0; i < Defaults.LevelsTotal; i++)
            {
                LevelData level = Manager.Data.Player.Progress.GetLevel(i);
                GraphicButton button = Instantiate(levelButtonPrefab, content, false);
                button.name = level.Name;
                // The index travels as the button's arg string and is parsed back in
                // OnLevelClicked.
                button.arg = i.ToString();
                button.Label.text = level.Number;
                var rt = (RectTransform)button.transform;
                rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 1f);
                // Columns are centred under a top-centre anchor: for index 7, x = (2 - 2) * 150 =
                // 0 and y = -(1 + 0.5) * 150 = -225, the centre of the second row.
                rt.anchoredPosition = new Vector2((i % Columns - (Columns - 1) / 2f) * ButtonSpacing, -(i / Columns + 0.5f) * ButtonSpacing);
                button.OnClick += OnLevelClicked;
                _buttons.Add(button);
            }
        }

        private void UpdateButtons(bool animate)
        {
            // Buttons are built once, on the first refresh, so progress must be loaded by then.
            if (_buttons.Count == 0)
            {
                CreateButtons();
            }
            for (int i = 0; i < _buttons.Count; i++)
            {
                LevelData level = Manager.Data.Player.Progress.GetLevel(i);
                // The prefab must have children named Lock and Stars; if one is missing, Find
                // returns null and the refresh throws.
                _buttons[i].transform.Find("Lock").gameObject.SetActive(level.Status == LevelStatus.Locked);
                Transform stars = _buttons[i].transform.Find("Stars");
                for (int s = 0; s < stars.childCount; s++)
                {
                    // With 2 best stars and 3 star children, children 0 and 1 show and child 2
                    // hides.
                    stars.GetChild(s).gameObject.SetActive(s < level.BestNumberOfStars);
                }
                _buttons[i].animationObject.SetActive(animate && i == _animateLevel);
            }
            // Clearing only after an animated refresh lets a plain refresh pass without using up
            // the pending highlight.
            if (animate)
            {
                _animateLevel = -1;
            }
        }

        private void ScrollToCurrentLevel()
        {
            int rows = (Defaults.LevelsTotal + Columns - 1) / Columns;
            int row = Manager.Data.Player.Progress.CurrentLevel / Columns;
            // A value of 1 is the top of the view: with 5 rows and current level 12, row 2 gives 1
            // - 2/4 = 0.5; a single row stays at the top, which also avoids dividing by zero.
            scroll.verticalNormalizedPosition = rows > 1 ? 1f - (float)row / (rows - 1) : 1f;
        }

        private void OnLevelClicked(string arg)
        {
            int index = int.Parse(arg);
            // Taps on locked levels, or taps while the level manager cannot load, are ignored
            // without a click sound.
            if (Manager.Data.Player.Progress.GetLevel(index).Status == LevelStatus.Locked || !Manager.LevelManager.CanLoadLevel)
            {
                return;
            }
            Manager.Audio.PlayMenuClick();
            Manager.Data.Player.Progress.CurrentLevel = index;
            Manager.LevelManager.LoadCurrentLevel();
        }
    }
}

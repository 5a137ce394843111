/*
 * The store window. Item panels are chosen by tab buttons whose arguments are 1-based numbers or
 * "special". Start wires the buttons and runs Setup. Setup initialises each panel and hides the
 * special offer once the "UnlockedAll" pref is 1. Init and InitSpecial each show one panel and its
 * cover after HideAll.
 */
namespace Assets.Scripts.UI
{
    using Managers;

    using UI.Widgets;

    using System.Collections.Generic;

    using LevelCreator;

    using UnityEngine;

    public class StoreUI : MonoBehaviour
    {
        public List<StorePanelUI> itemPanels;
        public List<GameObject> selectedCovers;
        public List<GraphicButton> btnItems; 
        public StorePanelUI specialPanel;
        public GraphicButton specialButton;
        public GameObject specialCover;
        public GameObject restoreButton;
        public GraphicButton btnExit;

        private void Start()
        {
            btnExit.OnClick += ExitStore;
            foreach (GraphicButton btnItem in btnItems)
            {
                btnItem.OnClick += SwitchItem;
            }
            specialButton.OnClick += SwitchItem;
            Setup();
        }

        private void OnDestroy()
        {
            btnExit.OnClick -= ExitStore;
            foreach (GraphicButton btnItem in btnItems)
            {
                btnItem.OnClick -= SwitchItem;
            }
            specialButton.OnClick -= SwitchItem;
        }

        public void Setup()
        {
            for (int i = 0; i < itemPanels.Count; i++)
            {
                itemPanels[i].Init(i);
            }

            // Any stored value other than 1, including a missing key, keeps the special panel.
            if (PlayerPrefs.GetInt("UnlockedAll", 0) != 1)
            {
                specialPanel.Init(0);
            }
            else
            {
                HideSpecial();
            }

            HideRestoreButton();
        }

        public void HideRestoreButton()
        {
            restoreButton.SetActive(false);
        }

        public void HideSpecial()
        {
            specialButton.gameObject.SetActive(false);
            specialPanel.gameObject.SetActive(false);

            // With the special panel gone, the view switches to item index 2, the third panel.
            Init(2);

            // In the level creator, unlocking everything also unlocks every drag and property
            // panel in the scene.
            if (LevelCreatorManager.Instance)
            {
                var panels = FindObjectsOfType<DragPanel>();

                foreach (var panel in panels)
                {
                    panel.Locked = false;
                }

                var propertyPanels = FindObjectsOfType<PropertyPanel>();

                foreach (var panel in propertyPanels)
                {
                    panel.Locked = false;
                }
            }
        }

        public void Init(int index)
        {
            HideAll();
            // An index outside itemPanels throws ArgumentOutOfRangeException.
            itemPanels[index].gameObject.SetActive(true);

            for (int i = 0; i < selectedCovers.Count; i++)
            {
                // Covers are counted separately from panels; only the one matching index is shown.
                selectedCovers[i].SetActive(i == index);
            }

            specialCover.SetActive(false);
        }

        public void InitSpecial()
        {
            HideAll();

            foreach (GameObject selectedCover in selectedCovers)
            {
                selectedCover.SetActive(false);
            }

            specialPanel.gameObject.SetActive(true);
            specialCover.SetActive(true);
        }

        public void OnRestoreClicked()
        {
            Manager.IAPManager.OnRestoreClicked();
        }
        
        // Controller calls
        private void ExitStore(string arg)
        {
            Manager.MainMenu.HidePanel("Store");
            // Exiting hides the store panel and then calls GoNext on LevelManager.
            Manager.LevelManager.GoNext();
        }
        

        private void SwitchItem(string arg)
        {
            if (!arg.Equals("special"))
            {
                // Tab arguments are 1-based, so "2" selects index 1. A non-numeric argument makes
                // int.Parse throw FormatException.
                int itemIndex = int.Parse(arg) - 1;
                Init(itemIndex);
            }
            else
            {
                InitSpecial();
            }
        }

        /// <summary>
        /// Leaves the covers alone; Init and InitSpecial set them afterwards.
        /// </summary>
        private void HideAll()
        {
            foreach (var panel in itemPanels)
            {
                panel.gameObject.SetActive(false);
            }

            specialPanel.gameObject.SetActive(false);
        }
    }
}

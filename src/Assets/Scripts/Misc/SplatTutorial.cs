/*
 * Tap tutorial for a splat level. Outside a walkthrough on an unfinished level, it grants a
 * tutorial item if none is owned and highlights the product button with a "Tap" message. During a
 * walkthrough it shows the message only while a tap step waits with the game paused. On destroy it
 * clears the highlight and hides the message.
 */
using Assets.Scripts.Enums;
using UnityEngine;

namespace Assets.Scripts.Misc
{
    public class SplatTutorial : LevelTutorial
    {
        bool _showingMessage;

        private void Start()
        {
            if (!Managers.Manager.Playback.playingWalkthrough && Managers.Manager.LevelManager.CurrentLevelData.Status != LevelStatus.Completed)
            {
                var tutorial = Managers.Manager.Data.Player.Extras.GetConsumableIAP("tutorial");
                // Tops up to one only when none is owned, so replaying the level never adds more.
                if (tutorial.Owned == 0) { tutorial.Owned = 1; }
                Managers.Manager.LevelManager.levelUI.HighlightProductButton(1, false);
                Managers.Manager.LevelManager.levelUI.SetMessage("Tap");
            }
        }
        private void OnDestroy()
        {
            Managers.Manager.LevelManager.levelUI.HighlightProductButton(-1, true);
            Managers.Manager.LevelManager.levelUI.ShowMessage(false, true);
        }
        private void Update()
        {
            if (Managers.Manager.LevelManager.CanLoadLevel && Managers.Manager.Playback.playingWalkthrough
                && Managers.Manager.Playback.CurrentStep.isTap && Time.timeScale == 0f)
            {
                // _showingMessage makes ShowMessage run only when the condition changes, not on
                // every frame.
                if (!_showingMessage)
                {
                    _showingMessage = true;
                    Managers.Manager.LevelManager.levelUI.ShowMessage(true, true);
                }
            }
            else if (_showingMessage)
            {
                _showingMessage = false;
                Managers.Manager.LevelManager.levelUI.ShowMessage(false, true);
            }
        }
    }
}

/*
 * On start, asks playback to run the walkthrough named by two strings.
 */
namespace Assets.Scripts.Misc
{
    public class LevelOneTutorial : LevelTutorial
    {
        private void Start()
        {
            Managers.Manager.Playback.PlayWalkthrough("Drag", "LevelOneAnimation");
        }
    }
}

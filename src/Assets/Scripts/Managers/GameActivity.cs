/*
 * Six game activity kinds numbered 0 (LevelStart) to 5 (GameOver).
 */
namespace Assets.Scripts.Managers
{
    public enum GameActivity
    {
        LevelStart,
        LevelStop,
        LevelComplete,
        Pause,
        Resume,
        GameOver
    }
}

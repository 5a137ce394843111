/*
 * Three analytics event kinds, implicitly numbered 0 (DebugData) to 2 (GameOver).
 */
namespace Assets.Scripts.Enums
{
    public enum AnalyticsEvent
    {
        DebugData,
        LevelComplete,
        GameOver
    }
}

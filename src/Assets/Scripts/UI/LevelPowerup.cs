namespace Assets.Scripts.UI
{
    /// <summary>
    /// The level's power-up buttons, in the order of Defaults.iapConsumablesNames.
    /// </summary>
    public enum LevelPowerup
    {
        CloneMachine,
        Tutorial,
        Undo
    }
}

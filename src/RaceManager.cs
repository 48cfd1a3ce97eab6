public class RaceManager
{
    // In the order of MenuManager.AddRaceType.
    public enum RaceType
    {
        Circuit,
        LapKnockout,
        SpeedTrap,
        Checkpoints,
        Elimination
    }
}

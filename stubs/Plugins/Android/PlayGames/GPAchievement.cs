// Stand-in for the Android native plugin's GPAchievement and its GPAchievementType and
// GPAchievementState: one Play Games achievement. The stand-in has no console descriptions, so an
// achievement is named by its id.
public class GPAchievement
{
    public GPAchievement(string id, GPAchievementType type)
    {
        Id = id;
        Name = id;
        Description = string.Empty;
        Type = type;
        State = GPAchievementState.REVEALED;
    }

    public string Id { get; private set; }

    public string Name { get; private set; }

    public string Description { get; private set; }

    public GPAchievementType Type { get; private set; }

    public GPAchievementState State { get; internal set; }

    public int CurrentSteps { get; internal set; }

    public int TotalSteps { get; internal set; }
}

public enum GPAchievementType
{
    STANDARD,
    INCREMENTAL
}

public enum GPAchievementState
{
    UNLOCKED,
    REVEALED
}

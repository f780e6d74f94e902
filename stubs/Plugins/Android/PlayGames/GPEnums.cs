// Stand-in for the Android native plugin's leaderboard query enums GPBoardTimeSpan and
// GPCollectionType (the values the game asks for).
public enum GPBoardTimeSpan
{
    ALL_TIME
}

public enum GPCollectionType
{
    GLOBAL
}

// Stand-in for the Android native plugin's Play Games results: GooglePlayResult (a
// SA.Common.Models.Result), GP_LeaderboardResult (with the board a score went to) and
// GP_AchievementResult.
public class GooglePlayResult : SA.Common.Models.Result
{
    public GooglePlayResult(bool succeeded, string message) : base(succeeded, message)
    {
    }
}

public class GP_LeaderboardResult : GooglePlayResult
{
    public GP_LeaderboardResult(bool succeeded, string message, GPLeaderBoard leaderboard) : base(succeeded, message)
    {
        Leaderboard = leaderboard;
    }

    public GPLeaderBoard Leaderboard { get; private set; }
}

public class GP_AchievementResult : GooglePlayResult
{
    public GP_AchievementResult(bool succeeded, string message) : base(succeeded, message)
    {
    }
}

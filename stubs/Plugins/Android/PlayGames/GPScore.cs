// Stand-in for the Android native plugin's GPScore: one player's entry on a leaderboard.
public class GPScore
{
    public GPScore(string leaderboardId, string playerId, long score)
    {
        LeaderboardId = leaderboardId;
        PlayerId = playerId;
        LongScore = score;
    }

    public string LeaderboardId { get; private set; }

    public string PlayerId { get; private set; }

    public long LongScore { get; internal set; }

    public int Rank { get; internal set; }
}

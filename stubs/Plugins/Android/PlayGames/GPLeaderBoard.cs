// Stand-in for the Android native plugin's GPLeaderBoard: one board's scores, best first, one entry
// per player, ranked 1, 2, 3, ... Time span and collection are accepted and ignored: the stand-in
// keeps one all-time global list.
using System.Collections.Generic;
using System.Text;

public class GPLeaderBoard
{
    readonly string id;
    readonly List<GPScore> scores = new List<GPScore>();

    public GPLeaderBoard(string id)
    {
        this.id = id;
    }

    // A player's better score replaces the old one.
    internal void Submit(string playerId, long score)
    {
        var entry = scores.Find(s => s.PlayerId == playerId);
        if (entry == null) {
            scores.Add(new GPScore(id, playerId, score));
        } else if (score > entry.LongScore) {
            entry.LongScore = score;
        }
        scores.Sort((a, b) => b.LongScore.CompareTo(a.LongScore));
        for (int i = 0; i < scores.Count; i++) {
            scores[i].Rank = i + 1;
        }
    }

    public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection)
    {
        var player = GooglePlayManager.Instance.player;
        return player == null ? null : scores.Find(s => s.PlayerId == player.playerId);
    }

    public GPScore GetScore(int rank, GPBoardTimeSpan span, GPCollectionType collection)
    {
        return scores.Find(s => s.Rank == rank);
    }

    internal string Describe()
    {
        var text = new StringBuilder(id);
        foreach (var score in scores) {
            var player = GooglePlayManager.Instance.GetPlayerById(score.PlayerId);
            text.Append(" #").Append(score.Rank).Append(' ')
                .Append(player != null ? player.name : score.PlayerId).Append(' ').Append(score.LongScore);
        }
        return text.ToString();
    }
}

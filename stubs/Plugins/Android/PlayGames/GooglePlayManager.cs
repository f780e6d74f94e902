// Stand-in for the Android native plugin's GooglePlayManager: the signed-in player, leaderboards
// and achievements of Play Games, kept in memory for the run. Submitted scores are kept per board
// id, one entry per player (the best); loading boards or centred scores gives them back with ranks.
// Achievements unknown to the stand-in are created on their first unlock or increment. Calls that
// need a player fail while nobody is signed in. The Show*UI calls print "[PlayGames] ...", as does a
// newly unlocked achievement. Answers come at once.
using System;
using System.Collections.Generic;
using System.Text;

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    public static event Action<GooglePlayResult> ActionAchievementsLoaded;
    public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;
    public static event Action<GooglePlayResult> ActionScoresListLoaded;
    public static event Action<GP_AchievementResult> ActionAchievementUpdated;
    public static event Action<GP_LeaderboardResult> ActionScoreSubmited;

    const string NotSignedIn = "Not signed in";

    readonly List<GPAchievement> achievements = new List<GPAchievement>();
    readonly Dictionary<string, GPLeaderBoard> leaderboards = new Dictionary<string, GPLeaderBoard>();

    public GooglePlayerTemplate player { get; private set; }

    public List<GPAchievement> Achievements
    {
        get { return achievements; }
    }

    internal void SignIn(GooglePlayerTemplate localPlayer)
    {
        player = localPlayer;
    }

    public GooglePlayerTemplate GetPlayerById(string playerId)
    {
        return player != null && player.playerId == playerId ? player : null;
    }

    public GPLeaderBoard GetLeaderBoard(string leaderboardId)
    {
        GPLeaderBoard board;
        return leaderboards.TryGetValue(leaderboardId, out board) ? board : null;
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        if (player == null) {
            ActionScoreSubmited?.Invoke(new GP_LeaderboardResult(false, NotSignedIn, null));
            return;
        }
        var board = GetLeaderBoard(leaderboardId);
        if (board == null) {
            board = new GPLeaderBoard(leaderboardId);
            leaderboards.Add(leaderboardId, board);
        }
        board.Submit(player.playerId, score);
        ActionScoreSubmited?.Invoke(new GP_LeaderboardResult(true, string.Empty, board));
    }

    // Time span and collection: the stand-in keeps one all-time global list per board.
    public void LoadPlayerCenteredScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
    {
        ActionScoresListLoaded?.Invoke(Answer());
    }

    public void LoadLeaderBoards()
    {
        ActionLeaderboardsLoaded?.Invoke(Answer());
    }

    public void LoadAchievements()
    {
        ActionAchievementsLoaded?.Invoke(Answer());
    }

    public void UnlockAchievement(string achievementId)
    {
        if (player == null) {
            ActionAchievementUpdated?.Invoke(new GP_AchievementResult(false, NotSignedIn));
            return;
        }
        var achievement = GetAchievement(achievementId, GPAchievementType.STANDARD);
        if (achievement.State != GPAchievementState.UNLOCKED) {
            achievement.State = GPAchievementState.UNLOCKED;
            achievement.CurrentSteps = achievement.TotalSteps;
            Console.WriteLine("[PlayGames] achievement unlocked: " + achievement.Name);
        }
        ActionAchievementUpdated?.Invoke(new GP_AchievementResult(true, string.Empty));
    }

    // The stand-in knows no step total for an achievement it first meets here (TotalSteps 0), so
    // such an achievement only counts its steps.
    public void IncrementAchievementById(string achievementId, int numsteps)
    {
        if (player == null) {
            ActionAchievementUpdated?.Invoke(new GP_AchievementResult(false, NotSignedIn));
            return;
        }
        var achievement = GetAchievement(achievementId, GPAchievementType.INCREMENTAL);
        if (achievement.State != GPAchievementState.UNLOCKED) {
            achievement.CurrentSteps += numsteps;
            if (achievement.TotalSteps > 0 && achievement.CurrentSteps >= achievement.TotalSteps) {
                achievement.CurrentSteps = achievement.TotalSteps;
                achievement.State = GPAchievementState.UNLOCKED;
                Console.WriteLine("[PlayGames] achievement unlocked: " + achievement.Name);
            }
        }
        ActionAchievementUpdated?.Invoke(new GP_AchievementResult(true, string.Empty));
    }

    public void ResetAllAchievements()
    {
        achievements.Clear();
    }

    public void ShowAchievementsUI()
    {
        var line = new StringBuilder("[PlayGames] achievements:");
        if (achievements.Count == 0) line.Append(" none");
        foreach (var achievement in achievements) {
            line.Append(' ').Append(achievement.Name).Append(" (");
            if (achievement.State == GPAchievementState.UNLOCKED) line.Append("unlocked");
            else line.Append(achievement.CurrentSteps).Append(" steps");
            line.Append(')');
        }
        Console.WriteLine(line.ToString());
    }

    public void ShowLeaderBoardsUI()
    {
        var line = new StringBuilder("[PlayGames] leaderboards:");
        if (leaderboards.Count == 0) line.Append(" none");
        foreach (var board in leaderboards.Values) {
            line.Append(' ').Append(board.Describe()).Append(';');
        }
        Console.WriteLine(line.ToString());
    }

    public void ShowLeaderBoardById(string leaderboardId)
    {
        var board = GetLeaderBoard(leaderboardId);
        Console.WriteLine("[PlayGames] leaderboard " + (board != null ? board.Describe() : leaderboardId + " (no scores)"));
    }

    GooglePlayResult Answer()
    {
        return player != null ? new GooglePlayResult(true, string.Empty) : new GooglePlayResult(false, NotSignedIn);
    }

    GPAchievement GetAchievement(string achievementId, GPAchievementType type)
    {
        var achievement = achievements.Find(a => a.Id == achievementId);
        if (achievement == null) {
            achievement = new GPAchievement(achievementId, type);
            achievements.Add(achievement);
        }
        return achievement;
    }

    // For tests (NativePopups.ResetForTests).
    internal static void Reset()
    {
        ActionAchievementsLoaded = null;
        ActionLeaderboardsLoaded = null;
        ActionScoresListLoaded = null;
        ActionAchievementUpdated = null;
        ActionScoreSubmited = null;
    }
}

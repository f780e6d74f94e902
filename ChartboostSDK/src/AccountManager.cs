/*
 * Connects the game to Google Play Games sign-in, achievements and leaderboards, and shows an
 * Android rate-us popup. Init subscribes handlers to the connection and manager events, then
 * starts the connection. Once a player connects, OnPlayerConnected requests achievements and
 * leaderboards. Their load handlers unsubscribe themselves, push locally unlocked achievements to
 * the service and cache the level leaderboard's player score in myScore. LoadScore stores the
 * requested board id in scoresLeaderboardId so that OnScoresListLoaded can look that board up and
 * open the social rank panel. Release undoes Init's subscriptions.
 */
using UnityEngine;

using System;
using GameKit.Base;
public class AccountManager:Singleton<AccountManager>
{
	public const string rateUrl="market://details?id=com.torrario.heroclicker";

	public const string leaderboard_dps = "leaderboard_com.torrario.heroclicker.dps_rank";
	public const string leaderboard_rebirth = "leaderboard_com.torrario.heroclicker.rebirth_rank";
	public const string leaderboard_level = "leaderboard_com.torrario.heroclicker.level_rank";
	/// <summary>
	/// OnLeaderBoardsLoaded and OnScoreSubmited both compare against this alias, so it decides
	/// which board feeds myScore.
	/// </summary>
	public const string leaderboard_level_id = leaderboard_level;
	/// <summary>
	/// The player's all-time global entry on the level board, set after leaderboards load or after
	/// a successful submit to that board.
	/// </summary>
	public GPScore myScore;
	GPLeaderBoard loadedLeaderboard;
	/// <summary>
	/// OnScoresListLoaded reads this to find the board whose scores just arrived; a second
	/// LoadScore call before that event overwrites it.
	/// </summary>
	string scoresLeaderboardId;
	public void Init ()
	{
		GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		
		
		GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
		
		GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;
		GooglePlayManager.ActionScoresListLoaded += OnScoresListLoaded;
		// The handlers are attached before Connect so that the connection-result and
		// player-connected events reach them.
		GooglePlayConnection.Instance.Connect ();
	}
	public override void Release ()
	{
		// Each singleton is unsubscribed only while it still exists, so shutdown never reaches a
		// destroyed instance.
		if (GooglePlayConnection.IsDestroyed == false) {
			GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
			GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
			GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		}

		if (GooglePlayManager.IsDestroyed == false) {
			GooglePlayManager.ActionAchievementUpdated -= OnAchievementUpdated;
			GooglePlayManager.ActionScoreSubmited -= OnScoreSubmited;
			GooglePlayManager.ActionScoresListLoaded -= OnScoresListLoaded;
		}
		base.Release ();
	}


	public void RateUs ()
	{
		// Both popup texts are localized table entries for PlayerData.language, and the popup
		// links to rateUrl.
		AndroidRateUsPopUp rate = AndroidRateUsPopUp.Create(StringFormatEx.ToString(420053, PlayerData.language),  StringFormatEx.ToString(420052, PlayerData.language), rateUrl);
		rate.ActionComplete+= OnRatePopUpClose;
	}

	public void RetrievePlayerSignature () {




	}

	public void ShowAchievements () {
		GooglePlayManager.Instance.ShowAchievementsUI ();
	}

	public void ResetAchievements () {

		GooglePlayManager.Instance.ResetAllAchievements ();

	}

	public void ReportProgress (float percent, string achievementId) {
		GooglePlayManager.Instance.UnlockAchievement(achievementId);
	}
	public void ReportProgressIncrease (float percent, string achievementId) {
		GooglePlayManager.Instance.IncrementAchievementById(achievementId,1);
	}
	public void AchievementChallenge (string challengeMsg, string achievementId) {

    }

	/// <summary>
	/// Marks every locally unlocked achievement as unlocked on Google Play; entries whose googleId
	/// is empty are skipped. OnAchievementsLoaded runs this after a successful load.
	/// </summary>
	public void SynchAchievements(){
		foreach (var unlocked in PlayerData.Instance.achievementsUnlocked) {
			AchievementProto proto=ExcelReader.Get<AchievementProto>("AchievementProto",unlocked.Key);
			if(string.IsNullOrEmpty(proto.googleId))
				continue;
			this.ReportProgress(100,proto.googleId);
		}
	}


	public void ShowLeaderboards () {
		GooglePlayManager.Instance.ShowLeaderBoardsUI();

	}

	public void ShowLeaderboard (string leaderboardId) {

		GooglePlayManager.Instance.ShowLeaderBoardById( leaderboardId);

	}

	public void ReportScore (long score, string leaderboardId, long context) {
		// A score of exactly long.MaxValue is lowered by one before submitting.
		if (score > long.MaxValue-1)
			score=long.MaxValue-1;
		GooglePlayManager.Instance.SubmitScore(leaderboardId,score);

	}
	/// <summary>
	/// Fractional scores are sent as hundredths. Example: 12.345 is submitted as 1234. Values whose
	/// hundredths would reach long range are sent as long.MaxValue/100*100, clamped in whole numbers
	/// because a double that large rounds past long range.
	/// </summary>
	public void ReportScore (double score, string leaderboardId) {
		long hundredths = (long)(score * 100);
		if (score * 100>=long.MaxValue)
			hundredths=long.MaxValue/100*100;
		GooglePlayManager.Instance.SubmitScore(leaderboardId,hundredths);
		
	}

	public void LoadLeaderboardInfo (string leaderboardId) {
        


	}


	public void LoadScore(string leaderboardId,int maxResult,GPBoardTimeSpan timeSpan,GPCollectionType collection) {
		// OnScoresListLoaded hides this preloader whether the load succeeds or fails.
		AndroidNativeUtility.ShowPreloader("Loading", "Please wait");
		scoresLeaderboardId = leaderboardId;
		GooglePlayManager.Instance.LoadPlayerCenteredScores (leaderboardId, timeSpan, collection,maxResult);
	}
	public void LeaderboardChallenge (string challengeMsg, string leaderboardId) {
	}


	
	/// <summary>
	/// Every listed outcome sets rated and stamps rateTime in local clock ticks; only RATED also
	/// grants 5 tokens. Any other result leaves player data unchanged.
	/// </summary>
	void OnRatePopUpClose (AndroidDialogResult result) {
		switch(result) {
		case AndroidDialogResult.RATED:
			PlayerData.Instance.rated=1;
			PlayerData.Instance.rateTime=DateTime.Now.Ticks;
			PlayerData.Instance.AddToken(5);
			break;
		case AndroidDialogResult.REMIND:

			PlayerData.Instance.rated=1;
			PlayerData.Instance.rateTime=DateTime.Now.Ticks;
			break;
		case AndroidDialogResult.DECLINED:
			PlayerData.Instance.rated=1;
			PlayerData.Instance.rateTime=DateTime.Now.Ticks;
			break;
		}
	}
	//Events Functions
	
	void OnPlayerDisconnected () {

	}
	void OnPlayerConnected () {
		// Each handler is attached just before its request and removes itself when the result
		// arrives, so each connection adds one handler per load.
		GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
		GooglePlayManager.Instance.LoadAchievements ();


		
		GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
		GooglePlayManager.Instance.LoadLeaderBoards ();
		// The analytics session is tied to the signed-in Google Play player id.
		AnalyticManager.SignIn (GooglePlayManager.Instance.player.playerId);
	}
	void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
		if(result.IsSuccess) {
			Debugger.Log ("Connected!");
		} else {
			Debugger.LogWarning ( "Cnnection failed with code: "+ result.code.ToString());
			AndroidNotificationManager.Instance.ShowToastNotification( string.Format("Cnnection failed with code: {0}", result.code.ToString()));
			
		}
	}


	void OnAchievementsLoaded(GooglePlayResult result){
		
		
		GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
		// On success the achievement list is written to the log and local unlocks are pushed; on
		// failure a popup shows the service message.
		if(result.IsSucceeded) {


		foreach (GPAchievement achieve in GooglePlayManager.Instance.Achievements) {
			Debugger.Log (achieve.Id);
			Debugger.Log (achieve.Name);
			Debugger.Log (achieve.Description);
			Debugger.Log (achieve.Type);
			Debugger.Log (achieve.State);
			Debugger.Log (achieve.CurrentSteps);
			Debugger.Log (achieve.TotalSteps);
		}
		SynchAchievements ();
		} else {
			AN_PoupsProxy.showMessage ("Achievments Loaded error: ", result.Message,AndroidDialogTheme.DEFAULT_THEME);
		}
	}
	
	void OnAchievementUpdated (GP_AchievementResult result) {
		
	}
	
	void OnLeaderBoardsLoaded(GooglePlayResult result) {
		
		GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
		
		if(result.IsSucceeded) {

			// Only the level board is cached here; the player's all-time global entry on it
			// becomes myScore.
			this.loadedLeaderboard=GooglePlayManager.Instance.GetLeaderBoard(leaderboard_level_id);
			if(loadedLeaderboard!=null)
				myScore= loadedLeaderboard.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
		}
	}
	
	void OnScoreSubmited(GP_LeaderboardResult result) {
		if(result.IsSucceeded) {

			GPScore score=result.Leaderboard.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
			// Successful submits to other boards leave myScore untouched.
			if(score.LeaderboardId.Equals(leaderboard_level_id))
			{
				myScore=score;
			}
		}
	}
	
	void OnScoresListLoaded(GooglePlayResult res) {
		AndroidNativeUtility.HidePreloader();
		if(res.IsSucceeded) {
			// Hands the board saved by LoadScore to the main panel's social rank view; on failure
			// only the preloader closes.
			this.loadedLeaderboard=GooglePlayManager.Instance.GetLeaderBoard(scoresLeaderboardId);
			GameLogic.Instance<Main>().mainPanel.OpenSocialRank(loadedLeaderboard);
		}
		
	}
}

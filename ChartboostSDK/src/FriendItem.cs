/*
 * Leaderboard row. Init shows a player's name, rank and score. It either loads the player's photo
 * asynchronously or uses a default head texture. A null player leaves the row unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;

public class FriendItem : MonoBehaviour {

	public RawImage photo;
	public Text displayName;
	public Text displayScore;
	public Text rank;
	public Button challenge;

	private GooglePlayerTemplate mPlayer;

	public void Init(GooglePlayerTemplate player, GPScore score)
	{
		if (player != null)
		{
			this.mPlayer = player;
			if (this.mPlayer.hasIconImage)
			{
				this.mPlayer.LoadIcon();
				this.mPlayer.SmallPhotoLoaded += OnPlayerPhotoLoaded;
			}
			else
			{
				this.photo.texture = ResourceManager.Load("Textures/lb_head") as Texture;
			}
			this.displayName.text = player.name;
			this.rank.text = string.Format(420098.ToString(PlayerData.language), score.Rank);
			// Scores are stored in hundredths, e.g. 12345 shows as 123.45.
			this.displayScore.text = (score.LongScore / 100D).ToString(2);
		}
	}

	private void OnPlayerPhotoLoaded(Texture2D tex)
	{
		// The handler is removed on load and on disable, so a reused row does not receive another
		// player's photo.
		this.mPlayer.SmallPhotoLoaded -= OnPlayerPhotoLoaded;
		this.photo.texture = tex;
	}

	private void OnChallenge()
	{
	}

	private void OnDisable()
	{
		if (this.mPlayer != null)
		{
			this.mPlayer.SmallPhotoLoaded -= OnPlayerPhotoLoaded;
		}
		if (this.challenge)
		{
			this.challenge.onClick.RemoveAllListeners();
		}
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The result of an event race: the player's time goes to the server for the event's tag, and the
/// leaderboard read back fills the list with RatePosItem cells.
/// </summary>
public class EventRatingDlg : BasePopupUI
{
	public LoopVerticalScrollRect verticalScrollRect;
	[HideInInspector]
	public bool rankSuccess;
	[HideInInspector]
	public int playerPosIdx = -1;
	[HideInInspector]
	public int playerRank = -1;
	[HideInInspector]
	public int playerRankRiseNum;

	private string[,] rankInfo;

	public string[,] getRankInfoData()
	{
		return rankInfo;
	}
}

using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The result of an event race, in place of RatingDlg: the player's time goes to the server for the
/// event's rank tag (none when knocked out), the leaderboard read back (by the rank dialog's own
/// reading) fills the list with RatePosItem cells, and the player's row carries how many places the
/// player rose.
/// </summary>
public class EventRatingDlg : BasePopupUI
{
	public LoopVerticalScrollRect verticalScrollRect;
	/// <summary>Reads the leaderboard as the rank dialog does; never shown.</summary>
	public RankDlg rankReader;
	[HideInInspector]
	public bool rankSuccess;
	[HideInInspector]
	public int playerPosIdx;
	[HideInInspector]
	public int playerRank = -1;
	[HideInInspector]
	public int playerRankRiseNum;

	private string[,] rankInfo;

	public override void show(Action showCompleteEvent = null, object data = null)
	{
		base.show(showCompleteEvent, data);
		rankInfo = null;
		rankSuccess = false;
		XGameConfigs.Match match = XGlobal.eventsMatchList[XGlobal.curEventIdx];
		XCarController player = RaceScene.instance.playerCarEngine;
		int time = Mathf.RoundToInt(player.totalRunTime * 100);
		Action<string> submitted = (reply) =>
		{
			if (reply == null)
			{
				// The cells find no result and hide themselves.
				verticalScrollRect.RefillCells();
				return;
			}
			XGlobal.instance.requestEventRank(rankReader, () =>
			{
				rankInfo = rankReader.getRankInfoData();
				if (rankInfo != null)
				{
					// Row 0 is the player's own row; the rise is counted against the rank held before.
					rankSuccess = true;
					playerPosIdx = 0;
					playerRank = int.Parse(rankInfo[0, RankDlg.RANK]);
					playerRankRiseNum = match.myNewRank <= 0 ? 0 : match.myNewRank - playerRank;
					match.myNewRank = playerRank;
					verticalScrollRect.totalCount = rankInfo.GetLength(0);
				}
				verticalScrollRect.RefillCells();
			});
		};
		// Knocked out while other cars still race (the ranking, held since the race ended, leads with
		// the car left): no race time to send, the board is read as it is.
		if (player.eliminated && RaceScene.instance.getAllRankedRacers()[0] != player)
		{
			submitted("");
			return;
		}
		IvyCloudNew.Instance.SubmitEventScore(match.newRankTag, time, XGlobal.instance.getCarNameByIdx(LocalDB.curCarIdx), LocalDB.countryCode, XGlobal.instance.getRankName(), submitted);
	}

	/// <summary>Back to the garage, out of the event mode.</summary>
	public void onContinue()
	{
		XGlobal.eventRacing = false;
		hide();
		MsgFacade.sendMsg(MsgFacade.MsgType.BackToGarage);
	}

	public string[,] getRankInfoData()
	{
		return rankInfo;
	}
}

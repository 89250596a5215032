/*
 * Fills one recycled cell of the event rating list from the table held by an EventRatingDlg, and
 * hides the cell whenever that dialog, its data or its success flag is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatePosItem : ScrollCellCallBack
{
    public EventRatingDlg eventRatingDlg;
    public GameObject rankNumObj;
    public Text rankNumTxt;
    public Text playerNameTxt;
    public Text playerTimeTxt;
    public Text carNameTxt;
    public Image countryImg;
    public GameObject upwardObj;
    public Text upwardNum;

    public override void ScrollCellIndex(int idx)
    {
        if (eventRatingDlg == null)
        {
            gameObject.SetActive(false);
            return;
        }        
        // The base update runs before the data checks, so it happens even for cells that are then
        // hidden.
        base.ScrollCellIndex(idx);
        string[,] rankData=eventRatingDlg.getRankInfoData();
        if (rankData != null && rankData.GetLength(1) > RankDlg.COUNTRY && rankData.GetLength(0) >= 1)
        {            
            if (eventRatingDlg.rankSuccess)
            {                
                 // Indexes wrap around the row count, so with 3 rows, cell index 4 shows row 1;
                 // unlike the leaderboard cell, this list also shows row 0.
                 idx = idx % rankData.GetLength(0);            
                playerNameTxt.text = XGlobal.instance.decodeUserName(rankData[idx, RankDlg.NAME]);
                playerTimeTxt.text = rankData[idx, RankDlg.SCORE];                
                carNameTxt.text = rankData[idx, RankDlg.CAR];
                int rank = int.Parse(rankData[idx, RankDlg.RANK]);                
                rankNumObj.SetActive(true);
                rankNumTxt.text = rank.ToString();
                countryImg.sprite = XGlobal.instance.getCountryIconSprite(rankData[idx, RankDlg.COUNTRY]);

                // The rise marker appears only on the row at the player's stored position whose
                // rank also matches the player's rank, and it shows the rise count.
                if (idx == eventRatingDlg.playerPosIdx && rank == eventRatingDlg.playerRank)
                {
                    upwardObj.SetActive(true);
                    upwardNum.text = eventRatingDlg.playerRankRiseNum + "";
                }
                else
                {
                    upwardObj.SetActive(false);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

/*
 * Fills one recycled leaderboard cell from the table held by a RankDlg, showing row idx + 1
 * because row 0 is the player's own entry drawn in the dialog header.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankItemScrollCallBack : ScrollCellCallBack
{
    public RankDlg rankDlg;
    public GameObject rankNumObj;
    public Text rankNumTxt;
    public Text playerNameTxt;
    public Text playerTimeTxt;
    public Text carNameTxt;
    public Image countryImg;

    public override void ScrollCellIndex(int idx)
    {
        if (rankDlg == null)
        {
            return;
        }
        string[,] rankData = rankDlg.getRankInfoData();
        // Without a dialog, data or all five columns, the cell is left as it was and the base
        // update is skipped.
        if (rankData == null || rankData.GetLength(0) <= idx || rankData.GetLength(1) <= RankDlg.COUNTRY)
        {
            return;
        }
        base.ScrollCellIndex(idx);

        playerNameTxt.text = XGlobal.instance.decodeUserName(rankData[idx + 1, RankDlg.NAME]);
        playerTimeTxt.text = rankData[idx + 1, RankDlg.SCORE];

        string carNameStr = rankData[idx + 1, RankDlg.CAR];

        carNameTxt.text = carNameStr;

        countryImg.sprite = XGlobal.instance.getCountryIconSprite(rankData[idx + 1, RankDlg.COUNTRY]);

        int rank = int.Parse(rankData[idx + 1, RankDlg.RANK]);
        rankNumTxt.text = rank.ToString();
    }
}

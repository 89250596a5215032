/*
 * Shows a leaderboard popup. setRankInfo parses a server JSON array into the string table
 * rankInfo, and show reads that table later through initRankList, so the table must be set before
 * show for any rows to appear. Row 0 of the table is the player's own entry, drawn in the fixed
 * header under BG/Player. The remaining rows feed a recycled vertical list whose cells read the
 * table back through getRankInfoData. show also refreshes the server time and the country code,
 * and commonClick routes the close and name-change buttons unless a fetch flag is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;

public class RankDlg : BasePopupUI
{
    /// <summary>
    /// While this flag or friendRankGetting is true, commonClick ignores every button, and show
    /// clears both flags.
    /// </summary>
    private bool globalRankGetting = false;
    private bool friendRankGetting = false;
    /// <summary>
    /// Column indexes into the second dimension of rankInfo, which has five columns; the scroll
    /// cell classes read the table with these same indexes.
    /// </summary>
    public const int RANK = 0;
    public const int NAME = 1;
    public const int SCORE = 2;
    public const int CAR = 3;
    public const int COUNTRY = 4;
    public Transform panel;
    public LoopVerticalScrollRect verticalScrollRect = null;
    public const string ITEM_OBJ_POOL = "RankItem";
    /// <summary>
    /// Holds one row per ranking entry, with every value stored as display text; it is null when no
    /// data was set or parsing failed.
    /// </summary>
    private string[,] rankInfo;

    public override void show(Action showCompleteEvent = null, object data = null)
    {
        base.show(showCompleteEvent, data);

        globalRankGetting = false;
        friendRankGetting = false;
        initRankList();
        // If the stored driver name equals this fixed value, the dialog submits the locally
        // changed name.
        if (LocalDB.getDriverName().Equals("NoneYsk"))
        {
            XGlobal.instance.submitDriverName(LocalDB.playerChangedName);
        }
        // The time request is asynchronous and the dialog does not wait for it; the server time is
        // updated only when the callback receives a non-empty string.
        IvyCloudNew.Instance.RequestServerSecTime((dataStr) =>
        {
            if (!string.IsNullOrEmpty(dataStr))
            {
                LocalDB.updateServerTime(long.Parse(dataStr));
            }
        });
        if (LocalDB.countryCode.Equals("NONE"))
        {
            LocalDB.checkCountryCode();
        }

        // Each time the dialog is shown, it opens on the global tab.
        trans.Find("RankTab/Btn-Global").GetComponent<Toggle>().isOn = true;
    }

    private void initRankList()
    {
        // The rows shown are capped at 101, which is the player's header row plus at most 100 list
        // cells.
        int totalCount = 0;
        if (rankInfo != null)
        {
            totalCount = rankInfo.GetLength(0);
            LogManager.LogError("totalCount: " + totalCount);
            if (totalCount > 101)
            {
                totalCount = 101;
            }
        }
        // A non-empty table fills the header from row 0 and also stores the decoded name as the
        // local driver name; an empty or null table shows the failure panel and placeholder header
        // values.
        if (totalCount > 0)
        {
            panel.gameObject.SetActive(true);

            panel.parent.Find("RankFailed").gameObject.SetActive(false);
            trans.Find("BG/Player/RankNum").GetComponent<Text>().text = rankInfo[0, RANK];
            string name = XGlobal.instance.decodeUserName(rankInfo[0, NAME]);
            trans.Find("BG/Player/Name").GetComponent<Text>().text = name;
            LocalDB.updateDriverName(name);
            trans.Find("BG/Player/Time").GetComponent<Text>().text = rankInfo[0, SCORE];
        }
        else
        {
            panel.gameObject.SetActive(false);
            panel.parent.Find("RankFailed").gameObject.SetActive(true);
            trans.Find("BG/Player/RankNum").GetComponent<Text>().text = "-1";
            trans.Find("BG/Player/Name").GetComponent<Text>().text = LocalDB.playerChangedName;
            trans.Find("BG/Player/Time").GetComponent<Text>().text = "00:00:00";
        }
        if (verticalScrollRect != null)
        {
            // The list gets one cell for each row after row 0, so 5 rows give 4 cells, and an
            // empty table gives 0 cells rather than -1.
            verticalScrollRect.totalCount = totalCount - 1 >= 0 ? totalCount - 1 : 0;
            verticalScrollRect.RefillCells();
        }
    }

    /// <summary>
    /// JSON Struct 
    /// {"p":"1","r":"1","s":"858","i":{"cid":"tw","nick":"...","car":"Supra RZ RS Turbo"}}
    /// </summary>
    /// <param name="dataStr"></param>
    public void setRankInfo(string dataStr)
    {
        // The table is cleared first, so a failure status, empty input or an empty array all leave
        // the dialog in its empty state; this method does not refresh the UI itself.
        rankInfo = null;
        if (!string.IsNullOrEmpty(dataStr))
        { 
            List<JSONObject> rankDataList = null;
            try
            {
                JSONObject jo = new JSONObject(dataStr);
                if (jo.HasField("status"))
                {
                    //Failed
                    return;
                }
                rankDataList = jo.list;                
                int rankDataNum = 0;
                if (rankDataList != null)
                {                    
                    rankDataNum = rankDataList.Count;
                    if (rankDataNum > 0)
                    {
                        JSONObject tempJos = null;
                        rankInfo = new string[rankDataNum, 5];
                        // This per-event car key is built from the current event's rank tag, and
                        // it wins over the plain car field when both are present.
                        string tagStr = XGlobal.eventsMatchList[XGlobal.curEventIdx].newRankTag + "_car";
                        
                        for (int i = 0; i < rankDataNum; i++)
                        {
                            tempJos = rankDataList[i];
                            // The rank arrives as a JSON number and is stored as integer text,
                            // while the score number is turned into time text for display.
                            rankInfo[i, RANK] = (int)tempJos["r"].n + "";
                            rankInfo[i, SCORE] = XUtils.Tools.convertToMinuteTime((int)tempJos["s"].n);

                            // Field i holds the player info as a JSON string nested inside the
                            // entry, so it is parsed a second time.
                            string jsonItem = tempJos["i"].str;
                            if (!string.IsNullOrEmpty(jsonItem))
                            {
                                // The escaped sequence is swapped for a marker first, so the next
                                // line, which strips every backslash, leaves it intact; the
                                // nickname is stored with the marker in it and goes through
                                // decodeUserName wherever it is shown.
                                jsonItem = jsonItem.Replace("\\\\u", "^_^ysk^_^");
                                jsonItem = jsonItem.Replace("\\", string.Empty);
                                JSONObject itemJos = new JSONObject(jsonItem);
                                if (itemJos.HasField("nick"))
                                {
                                    rankInfo[i, NAME] = itemJos["nick"].str;
                                }
                                if (itemJos.HasField(tagStr))
                                {
                                    rankInfo[i, CAR] = itemJos[tagStr].str;
                                }
                                else if (itemJos.HasField("car"))
                                {
                                    rankInfo[i, CAR] = itemJos["car"].str;
                                }
                                if (itemJos.HasField("cid"))
                                {
                                    rankInfo[i, COUNTRY] = itemJos["cid"].str;
                                }
                            }
                            // Entries without a country code, including those with no info string,
                            // fall back to the global country name.
                            if (string.IsNullOrEmpty(rankInfo[i, COUNTRY]))
                            {
                                rankInfo[i, COUNTRY] = XGlobal.instance.globalCountry.name;
                            }                            
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A half-filled table is dropped, so the failure shows as for an empty response.
                rankInfo = null;
                LogManager.LogError("parse rank json data error\n" + e.StackTrace);
            }
        }
    }

    public void commonClick(GameObject btn)
    {
        if (globalRankGetting || friendRankGetting)
        {
            return;
        }
        switch (btn.name)
        {
            case "Close":
                onBack();
                break;
            case "Change":
                // Renaming is offered only outside a race, when GameUI has no instance; a negative
                // VIP level sends the player to the VIP shop tab instead.
                if (GameUI.instance == null)
                {
                    if (LocalDB.vipLv < 0)
                    {
                        //not vip                        
                        MsgFacade.sendMsg(MsgFacade.MsgType.ShowShopDlg, ShopDlg.ShopTabState.Vip);
                    }
                    else
                    {
                        MsgFacade.sendMsg(MsgFacade.MsgType.ShowChangeNameDlg);
                    }
                }
                break;
        }
    }

    public override void onBack()
    {
        base.onBack();

        hide(null);
        // After hiding, this returns to the event detail dialog from the menus, or to the
        // maintenance dialog when a race UI exists.
        if (GameUI.instance == null)
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.ShowEventDetailDlg);
        }
        else
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.ShowMaintainDlg);
        }
    }

    public string[,] getRankInfoData()
    {
        // This returns the live array rather than a copy, so the cells see the table that the next
        // setRankInfo puts in place.
        return rankInfo;
    }
}

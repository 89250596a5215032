/*
 * Shows the post-race result popup. When show runs, init scores the finished race, credits gold,
 * records stars and the best time, and updates tasks and achievements. The race counters come from
 * GameUI.instance and RaceScene.instance, so both must exist when the dialog opens. Bonus rows are
 * cloned from a template and revealed one after another, and the score and coin labels count up in
 * ShowAnimationEnd. While that count is running, the first click only jumps every label and row to
 * its final state, so button actions need a later click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RatingDlg : BasePopupUI
{
    /// <summary>
    /// Vertical gap between the cloned bonus rows.
    /// </summary>
    public float itemDisY = 40;
    /// <summary>
    /// True while the count-up runs; it starts as true, so a click before ShowAnimationEnd also
    /// takes the skip path.
    /// </summary>
    private bool tweening = true;
    private Vector3[] starsScale;
    /// <summary>
    /// Stars earned by the last scored race, which is one more than the highest star index switched
    /// on.
    /// </summary>
    public static int curLevelStarNum = 0;
    public Text rankIdx;
    public Text totalTime;
    public Text totalScore;
    public Text totalCoin;
    public Transform[] stars;
    public Transform itemPanel;
    private List<RectTransform> tipItems;
    private int totalScoreNum = 0;

    private void Awake()
    {
        // Keeps the original scale of each star, filled once per instance.
        starsScale = new Vector3[stars.Length];
        for (int i = starsScale.Length - 1; i >= 0; i--)
        {
            starsScale[i] = stars[i].localScale;
        }
    }

    public override void show(Action showCompleteEvent = null, object data = null)
    {
        XGlobal.instance.setUMPage(XGlobal.UM_PAGE.RatingGame);
        base.show(showCompleteEvent, data);
        // Range over 0 to 99 excludes the integer upper bound, so 30 of the 100 values, a 30
        // percent chance, allow a free repair.
        XGlobal.canFreeRepair = UnityEngine.Random.Range(0, 100) < 30;
        // The save comes after init and the level updates, so it runs after every value they
        // write.
        init();
        LowVersionManager.updateCurBigLv(XGlobal.curBigLv);
        LowVersionManager.updateCurSubLv(XGlobal.curSubLv);
        LocalDB.save();
        DelayInvoke.delayDo(delegate ()
            {
                if (!LocalDB.hasFreeAd)
                {
                    print("Interstitial is not ready yet.");
                }
            },2f);
        // During the forced guide, the restart button is disabled when it exists and has a Button.
        if (LocalDB.hasForceGuide)
        {
            Transform btnRestart = trans.Find("BtnRestart");
            if (btnRestart != null && btnRestart.GetComponent<Button>() != null)
            {
                btnRestart.GetComponent<Button>().interactable = false;
            }
        }
    }

    private void init()
    {

                RectTransform sItem = itemPanel.Find("Item").GetComponent<RectTransform>();
        // The template itself stays hidden and serves only as the source of the clones and their
        // starting position.
        sItem.gameObject.SetActive(false);
        Vector2 pos = sItem.anchoredPosition;

        tipItems = new List<RectTransform>();

        totalTime.text = GameUI.instance.totalTime.text;

        // Fly time is rounded to one decimal and scores 5 points per second, truncated, so 3.4
        // seconds shows 17.
        float flyTime = (float)Math.Round(GameUI.instance.totalFlyTime, 1);
        if (flyTime > 0.1f)
        {

            // Each row goes itemDisY below the rows already added, so with the default gap the
            // third row sits 80 units under the template.
            RectTransform obj = XUtils.Tools.InstantiateRectTransform(sItem, itemPanel, new Vector2(pos.x, pos.y - itemDisY * tipItems.Count), sItem.localScale);
            obj.Find("Lab-ShowItems").GetComponent<Text>().text = "Fly Time x";
            obj.Find("Lab-ShowItemsValue").GetComponent<Text>().text = flyTime.ToString();
            obj.Find("Lab-ShowAddScore").GetComponent<Text>().text = ((int)(flyTime * 5f)).ToString();
            tipItems.Add(obj);
        }

        int perfectDrift = GameUI.instance.perfectDrift;
        // The counters are integers, so this test passes for a count of 1 or more, and each
        // counted event scores 10 points.
        if (perfectDrift > 0.1f)
        {
            RectTransform obj = XUtils.Tools.InstantiateRectTransform(sItem, itemPanel, new Vector2(pos.x, pos.y - itemDisY * tipItems.Count), sItem.localScale);
            obj.Find("Lab-ShowItems").GetComponent<Text>().text = "Perfect Dirft x";
            obj.Find("Lab-ShowItemsValue").GetComponent<Text>().text = perfectDrift.ToString();
            obj.Find("Lab-ShowAddScore").GetComponent<Text>().text = (perfectDrift * 10).ToString();
            tipItems.Add(obj);
        }

        int perfectNitro = GameUI.instance.perfectNitroCount;
        if (perfectNitro > 0.1f)
        {
            RectTransform obj = XUtils.Tools.InstantiateRectTransform(sItem, itemPanel, new Vector2(pos.x, pos.y - itemDisY * tipItems.Count), sItem.localScale);
            obj.Find("Lab-ShowItems").GetComponent<Text>().text = "Perfect Nitro x";
            obj.Find("Lab-ShowItemsValue").GetComponent<Text>().text = perfectNitro.ToString();
            obj.Find("Lab-ShowAddScore").GetComponent<Text>().text = (perfectNitro * 10).ToString();
            tipItems.Add(obj);
        }

        int cityBreakCount = GameUI.instance.cityBreakCount;
        if (cityBreakCount > 0.1f)
        {
            RectTransform obj = XUtils.Tools.InstantiateRectTransform(sItem, itemPanel, new Vector2(pos.x, pos.y - itemDisY * tipItems.Count), sItem.localScale);
            obj.Find("Lab-ShowItems").GetComponent<Text>().text = "City Break x";
            obj.Find("Lab-ShowItemsValue").GetComponent<Text>().text = cityBreakCount.ToString();
            obj.Find("Lab-ShowAddScore").GetComponent<Text>().text = (cityBreakCount * 10).ToString();
            tipItems.Add(obj);
        }

        int safeDrive = GameUI.instance.safeDriveCount;
        if (safeDrive > 0.1f)
        {
            RectTransform obj = XUtils.Tools.InstantiateRectTransform(sItem, itemPanel, new Vector2(pos.x, pos.y - itemDisY * tipItems.Count), sItem.localScale);
            obj.Find("Lab-ShowItems").GetComponent<Text>().text = "Safe Drive x";
            obj.Find("Lab-ShowItemsValue").GetComponent<Text>().text = safeDrive.ToString();
            obj.Find("Lab-ShowAddScore").GetComponent<Text>().text = (safeDrive * 10).ToString();
            tipItems.Add(obj);
        }

        int brushPast = GameUI.instance.brushPastCount;
        if (brushPast > 0.1f)
        {
            RectTransform obj = XUtils.Tools.InstantiateRectTransform(sItem, itemPanel, new Vector2(pos.x, pos.y - itemDisY * tipItems.Count), sItem.localScale);
            obj.Find("Lab-ShowItems").GetComponent<Text>().text = "Brush Past x";
            obj.Find("Lab-ShowItemsValue").GetComponent<Text>().text = brushPast.ToString();
            obj.Find("Lab-ShowAddScore").GetComponent<Text>().text = (brushPast * 10).ToString();
            tipItems.Add(obj);
        }

        // The place defaults to 4, which is the value kept for a time trial that meets no
        // threshold.
        int ret = 4;
        int rankValue = 1;
        float[] timeStars = XGlobal.instance.curCfgMatch.timeStar;
        if (XGlobal.instance.curCfgMatch.type == XGameConfigs.MatchType.TimeTrail)
        {
            float inTime = RaceScene.instance.playerCarEngine.totalRunTime;
            // Time trial: the tightest threshold the run meets sets the place. The thresholds
            // descend (loosest first), so with 3 thresholds meeting index 0 gives place 3 and
            // meeting index 2 gives place 1. Meeting none keeps 4.
            for (int i = timeStars.Length - 1; i >= 0; --i)
            {
                if (inTime <= timeStars[i])
                {
                    ret = timeStars.Length - i;
                    break;
                }
            }
        }
        else
        {
            // Other modes take the finishing place from the player's car engine.
            ret = RaceScene.instance.playerCarEngine.rankIdx;
        }
        if (XGlobal.instance.curCfgMatch.type == XGameConfigs.MatchType.OneVsOne)
        {
            if (ret > 1)
            {
                ret = 4;
                rankIdx.text = "2";
            }
            else
            {
                rankIdx.text = "1";
            }
        }
        else
        {
            rankIdx.text = ret + "";
        }

        // The place sets the score multiplier: 8 for first, 4 for second, 2 for third and 1
        // otherwise; only first place updates the Rank1st task and achievement.
        if (ret == 1)
        {
            rankValue = 8;
            XGlobal.instance.updateTask(XGameConfigs.MissionType.Rank1st);
            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Rank1st);
        }
        else if (ret == 2)
        {
            rankValue = 4;
        }
        else if (ret == 3)
        {
            rankValue = 2;
        }
        // Star icons up to index stars.Length - ret are switched on; with 3 icons, first place
        // lights all 3 and fourth place lights none, giving curLevelStarNum 3 and 0.
        int currentStarNum = stars.Length - ret;
        curLevelStarNum = currentStarNum + 1;
        for (int i = 0; i < stars.Length; i++)
        {
            Transform icon = stars[i];
            if (currentStarNum >= i)
            {
                icon.gameObject.SetActive(true);
            }
            else
            {
                icon.gameObject.SetActive(false);
            }
        }

        int curLv = 0;
        // Counts every match of the earlier big levels and adds the sub level, so earlier levels
        // of 5 and 6 matches with sub level 2 give 13.
        for (int i = XGlobal.curBigLv - 1; i >= 0; i--)
        {
            curLv += XGameConfigs.instance.matchLevels[i].matches.Length;
        }
        curLv += XGlobal.curSubLv;

        // With curLv 13 and first place, the base is (30 + 65) * 8 = 760, and the bonus points
        // shown in the rows are added to it.
        totalScoreNum = (30 + (curLv * 5)) * rankValue + (int)(flyTime * 5f) + (perfectDrift + perfectNitro + cityBreakCount + safeDrive + brushPast) * 10;
        totalScore.text = "0";
        totalCoin.text = "0";

        float vipExtraReward = 0;
        float carMaskPercent = 0;
        if (LocalDB.vipLv >= 0)
        {
            vipExtraReward = XGlobal.instance.vipSet[LocalDB.vipLv].levelReward;
            carMaskPercent = XGlobal.instance.vipSet[LocalDB.vipLv].carDamageOff;
        }

        // Gold is credited here, before the count-up, and scaled by the VIP level reward, so 760
        // with a 0.5 reward gives 1140.
        LocalDB.updateGold((int)(totalScoreNum * (1f + vipExtraReward)));

        // In the forced guide the gold is kept, but stars, best time, repair reduction and tasks
        // are not recorded.
        if (LocalDB.hasForceGuide)
        {
            print("Interstitial is not ready yet.");
            return;
        }

        // Set when at least three star icons are lit.
        XGlobal.isPlayerHappy = currentStarNum >= 2;

        if (ret > 3)
        {
            DelayInvoke.delayDo(delegate ()
            {
            }, 5f);
        }
        else
        {
            DelayInvoke.delayDo(delegate ()
            {
            }, 5f);
        }
        // The stored star count is the same as curLevelStarNum.
        LocalDB.updateSubLevelStar(XGlobal.curBigLv, XGlobal.curSubLv, currentStarNum + 1);
        LocalDB.updateLevelBestTime(XGlobal.curBigLv, XGlobal.curSubLv, RaceScene.instance.playerCarEngine.totalRunTime);
        // The maintenance reduction is kept only for an unlocked current car, scaled up by the VIP
        // car damage discount.
        if (LocalDB.isCarUnlocked(LocalDB.curCarIdx, XGlobal.instance.getCarNameByIdx(LocalDB.curCarIdx)))
        {
            LocalDB.updateCarReducedMaintainNum(LocalDB.curCarIdx, (int)(GameUI.instance.reduceMaintainNum * (1f + carMaskPercent)));
        }

        // Every recorded race counts toward TotalMatch and then toward the mission of its own
        // match type; types not listed here add nothing further.
        XGlobal.instance.updateTask(XGameConfigs.MissionType.TotalMatch);
        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.TotalMatch);
        switch (XGlobal.instance.curCfgMatch.type)
        {
            case XGameConfigs.MatchType.Classic:
                XGlobal.instance.updateTask(XGameConfigs.MissionType.Classic);
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Classic);
                break;
            case XGameConfigs.MatchType.Elimination:
                XGlobal.instance.updateTask(XGameConfigs.MissionType.Elimination);
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Elimination);
                break;
            case XGameConfigs.MatchType.OneVsOne:
                XGlobal.instance.updateTask(XGameConfigs.MissionType.Vs);
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vs);
                break;
            case XGameConfigs.MatchType.TimeTrail:
                XGlobal.instance.updateTask(XGameConfigs.MissionType.Timer);
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Timer);
                break;
            case XGameConfigs.MatchType.TestDrive:
                XGlobal.instance.updateTask(XGameConfigs.MissionType.TestDrive);
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.TestDrive);
                break;
        }
        // Drift distance and fly time are truncated to whole numbers before they are counted.
        XGlobal.instance.updateTask(XGameConfigs.MissionType.DriftDistance, (int)GameUI.instance.totalDriftDis);
        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.DriftDistance, (int)GameUI.instance.totalDriftDis);
        XGlobal.instance.updateTask(XGameConfigs.MissionType.FlyTime, (int)GameUI.instance.totalFlyTime);
        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.FlyTime, (int)GameUI.instance.totalFlyTime);
        XGlobal.instance.updateTask(XGameConfigs.MissionType.BrushPast, GameUI.instance.brushPastCount);
        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.BrushPast, GameUI.instance.brushPastCount);
        XGlobal.instance.updateTask(XGameConfigs.MissionType.SafeDrive, GameUI.instance.safeDriveCount);
        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.SafeDrive, GameUI.instance.safeDriveCount);
    }

    public void onClick(GameObject obj)
    {
        // A click during the count-up ends it instead of acting as a button: the tweens stop, the
        // labels show their final values, all bonus rows appear and the count sound stops.
        if (tweening)
        {
            Go.killAllTweensWithTarget(totalScore);
            totalScore.text = totalScoreNum.ToString();
            // On skip, the coin text shows the gold credited, with the VIP multiplier, as the
            // finished tween does.
            float vipExtraReward = LocalDB.vipLv >= 0 ? XGlobal.instance.vipSet[LocalDB.vipLv].levelReward : 0;
            totalCoin.text = ((int)(totalScoreNum * (1f + vipExtraReward))).ToString();
            for (int i = 0; i < tipItems.Count; ++i)
            {
                Go.killAllTweensWithTarget(tipItems[i]);
                tipItems[i].gameObject.SetActive(true);
            }
            tweening = false;
            AudioPlayer.Instance.stopSound(XGlobal.GameSound.sfx_result_count.ToString());
            return;
        }
        switch (obj.name)
        {
            // Each navigation button hides the dialog before sending its message.
            case "BtnRestart":
                hide();
                MsgFacade.sendMsg(MsgFacade.MsgType.RestartGame);
                break;
            case "BtnRank":
                break;
            case "BtnNext":
                hide();
                MsgFacade.sendMsg(MsgFacade.MsgType.BackToGarage);
                break;
            case "BtnUpload":
                break;
        }
    }

    public override void ShowAnimationEnd()
    {
        base.ShowAnimationEnd();
        // The step per update is fixed from the frame time at the start; at a steady 60 frames per
        // second, the 1.2 second tween makes about 72 steps of 0.8/60 of the total and reaches
        // about 96 percent before the completion handler sets the exact values.
        float scoreInterval = totalScoreNum * Time.deltaTime * 0.8f;
        float scoreNum = 0;

        float vipExtraReward = 0;
        if (LocalDB.vipLv >= 0)
        {
            vipExtraReward = XGlobal.instance.vipSet[LocalDB.vipLv].levelReward;
        }
        float coinInterval = totalScoreNum * (1f + vipExtraReward) * Time.deltaTime * 0.8f;
        float coinNum = 0;
        // Set before the tweens start so that onClick can skip them.
        tweening = true;

        AudioPlayer.Instance.playSound(XGlobal.GameSound.sfx_result_count.ToString());

        Go.to(totalScore, 1.2f, new GoTweenConfig().onUpdate(delegate (AbstractGoTween c)
            {
                scoreNum += scoreInterval;
                coinNum += coinInterval;
                totalScore.text = ((int)scoreNum).ToString();
                totalCoin.text = ((int)coinNum).ToString();
            })).setOnCompleteHandler(delegate (AbstractGoTween c)
            {
                totalScore.text = totalScoreNum.ToString();
                totalCoin.text = ((int)(totalScoreNum * (1f + vipExtraReward))).ToString();
        tweening = false;
                AudioPlayer.Instance.stopSound(XGlobal.GameSound.sfx_result_count.ToString());
            });

        for (int i = 0; i < tipItems.Count; i++)
        {
            RectTransform rt = tipItems[i];
            // This tween only waits: row i appears after i * 0.3 + 0.1 seconds, so the rows show
            // at 0.1, 0.4 and 0.7 seconds.
            Go.to(rt, i * 0.3f + 0.1f, new GoTweenConfig()).setOnCompleteHandler(delegate (AbstractGoTween c)
                {
                    rt.gameObject.SetActive(true);                    
                });
        }
    }

    public override void HideAnimationEnd()
    {
        base.HideAnimationEnd();
    }
}

/*
 * Player info popup showing progress counters as current/total text. Awake tallies matches and
 * stars once from the configured match levels and saved star counts. Each show recounts unlocked
 * cars and completed achievements, plays the open animation and fills the labels. hide plays the
 * close animation and delays the base hide with a 0.5 s tween, and button clicks handle renaming
 * and opening the rank dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 玩家信息窗口（生涯、爱车、成就）
/// </summary>
public class DriverInfo : BasePopupUI {
    public InputField inputTxt;

    public Text careerTxt;
    public Text starTxt;
    public Text carTxt;
    public Text achieveTxt;

    public Text driverTxt;

    /// <summary>
    /// Match and star counts are computed only in Awake, so later shows reuse them.
    /// </summary>
    private int curMatch;
    private int totalMatch;
    private int curStar;
    private int totalStar;
    private int curCar;
    private int totalCar;
    private int curAchieve;
    private int totalAchieve;

    private void Awake() {
        // 获取配置的总比赛数和总星星数
        var matchLvs = XGameConfigs.instance.matchLevels;
        XGameConfigs.Match[] arrMatch = null;
        int starCount = 0;

        // Each configured match adds 3 possible stars and counts as played when its saved star
        // count is above zero; e.g. two levels of 5 matches each give totalMatch 10 and totalStar
        // 30.
        for (int i = matchLvs.Length - 1; i >= 0; --i) {
            arrMatch = matchLvs[i].matches;
            for(int j = arrMatch.Length - 1; j >= 0; --j) {
                ++totalMatch;
                totalStar += 3;
                starCount = LocalDB.getSubLevelStar(i, j);
                curStar += starCount;
                if(starCount > 0) {
                    ++curMatch;
                }
            }
        }
    }

    public override void show(Action showCompleteEvent = null, object data = null) {
        // Repeat calls while already shown do nothing.
        if (isShow)
            return;
        base.show(showCompleteEvent, data);

        // Killing tweens on the transform first stops a still-running close tween from calling
        // base.hide after this reopen.
        Go.killAllTweensWithTarget(trans);
        trans.GetComponent<Animator>().Play("DriverInfoOpen");

        // Reset before recounting because show can run many times.
        curCar = 0;
        var cars = XGameConfigs.instance.cars;
        totalCar = cars.Count;
        for(int i = 0; i < totalCar; ++i) {
            if(LocalDB.isCarUnlocked(i, cars[i].name)) {
                ++curCar;
            }
        }

        // Runs the mission progress check before reading the completed achievement count below.
        XGlobal.instance.checkMissionProgress();

        curAchieve = XGlobal.curCompleteAchieveCount;
        totalAchieve = XGameConfigs.instance.achievements.Length;

        careerTxt.text = curMatch + "/" + totalMatch;
        starTxt.text = curStar + "/" + totalStar;
        carTxt.text = curCar + "/" + totalCar;
        achieveTxt.text = curAchieve + "/" + totalAchieve;

        driverTxt.text = LocalDB.getDriverName();
    }

    public override void ShowAnimationEnd() {
        base.ShowAnimationEnd();
    }

    public override void hide(Action hideCompleteEvent = null) {
        if (!isShow)
            return;

        Go.killAllTweensWithTarget(trans);
        trans.GetComponent<Animator>().Play("DriverInfoClose");

        // The empty 0.5 s tween acts as a timer so base.hide runs after the close animation has
        // had time to play.
        Go.to(trans, 0.5f, new GoTweenConfig())
           .setOnCompleteHandler((c) => {
               base.hide(hideCompleteEvent);
           });
    }

    public override void HideAnimationEnd() {
        base.HideAnimationEnd();
    }

    public void commonClick(GameObject btn) {
        switch (btn.name) {
            case "Btn-ChangeName":
                // A negative vipLv sends the player to the shop's VIP tab instead of renaming.
                if (LocalDB.vipLv < 0) {
                    MsgFacade.sendMsg(MsgFacade.MsgType.ShowShopDlg, ShopDlg.ShopTabState.Vip, null);
                } else {
                    string nameStr = inputTxt.text.Trim();
                    if(string.IsNullOrEmpty(nameStr)) {
                        TipManager.showTip(TipManager.TipMode.Normal, "The name can not be null.", null);
                    } else {
                        LocalDB.updatePlayerChangedName(nameStr);
                        // The name is saved locally first; the label changes only if the
                        // submission callback reports success.
                        XGlobal.instance.submitDriverName(nameStr, (success) => {
                            if(success) {
                                driverTxt.text = nameStr;
                            }
                        }, true);
                    }
                    // Clears the field whether or not a name was accepted.
                    inputTxt.text = string.Empty;
                }
                break;
            case "Btn-Rank":
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowRankDlg, null, null);
                break;
        }
    }

    public void startInputName() {
        // Prefills the input with the locally stored changed name.
        inputTxt.text = LocalDB.playerChangedName;
    }
}

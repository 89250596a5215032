/*
 * Exercises the saved player data in LocalDB and the helpers that read and change it: currency
 * with its stored offset, stars and level unlocking, car stats, level progression, mission
 * counters and the message facade. Most tests first load the garage so the game's singletons
 * exist, then call the static LocalDB and XGlobal methods and read the stored values back. The
 * last test saves, resets the host and checks what came back from the player preferences.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SavedDataTests : TestGame
{
    /// <summary>
    /// Records every message type it receives and the body of the latest one, so a test can see
    /// which messages a call sent and in what order.
    /// </summary>
    class Listener : MsgMediator
    {
        public List<MsgFacade.MsgType> got = new List<MsgFacade.MsgType>();
        public object body;
        public void handleMsg(MsgFacade.MsgType msgId, object body, Action action) { got.Add(msgId); this.body = body; }
        public void removeMsgListener() { MsgFacade.removeMediator(this); }
    }

    static void StartGame()
    {
        SceneSetup.RegisterAll();
        Host.LoadScene("Garage");
        Host.Step();
    }

    /// <summary>
    /// Gold and diamonds are stored shifted down by 928746, so a fresh value of -928746 reads as 0;
    /// adding 928746 back gives the amount the player sees.
    /// </summary>
    static int Gold => (int)(LocalDB.gold - -928746f);
    static int Diamond => (int)(LocalDB.diamond + 928746f);

    [Fact]
    public void CurrencyIsSaltedAndAPurchaseOneShortOpensTheShop()
    {
        StartGame();
        Assert.Equal(-928746, LocalDB.gold);
        LocalDB.updateGold(250);
        LocalDB.updateGold(-50);
        Assert.Equal(200, Gold);
        XGlobal.getFreeGold();
        Assert.Equal(300, Gold);
        // Free gold also stamps its start time in Unix seconds, which must be within 5 seconds of
        // now.
        Assert.InRange(DateTimeOffset.Now.ToUnixTimeSeconds() - LocalDB.getFreeCoinStartTime(), 0, 5);

        // The level select screen with just what onUnlock uses.
        UISelectLevel ui = Views.Node(null, "UISelectLevel").AddComponent<UISelectLevel>();
        // A minimal level-select view: an inactive unlock panel with its two labels, and two level
        // items, each with an UnlockStar child for onUnlock to hide.
        ui.unlockedBigLevel = Views.Node(ui.transform, "UnlockPanel", false);
        ui.NumStartNeed = Views.Label(ui.unlockedBigLevel.transform, "StarNeed");
        ui.LockNeedDiamond = Views.Label(ui.unlockedBigLevel.transform, "DiamondNeed");
        ui.levelItems = new List<Transform>();
        for (int i = 0; i < 2; i++)
        {
            Transform item = Views.Node(ui.transform, "Level" + i).transform;
            Views.Node(item, "UnlockStar");
            ui.levelItems.Add(item);
        }
        Listener shop = new Listener();
        MsgFacade.registorMediator(shop);

        int price = (int)XGameConfigs.instance.matchLevels[1].unlockPrice.price;
        // One diamond short of the price, the unlock panel still opens, but unlocking only asks
        // for the shop and leaves the level locked and the diamonds untouched.
        LocalDB.updateDiamond(price - 1);
        ui.onClickLevelBtn(1);
        Assert.True(ui.unlockedBigLevel.activeSelf);
        Assert.Equal(price.ToString(), ui.LockNeedDiamond.text);
        Assert.Equal(XGameConfigs.instance.matchLevels[1].unlockStarNum.ToString(), ui.NumStartNeed.text);

        ui.onUnlock();
        Assert.Equal(new[] { MsgFacade.MsgType.ShowShopDlg }, shop.got);
        Assert.False(LocalDB.isBigLevelUnlocked(1));
        Assert.Equal(price - 1, Diamond);

        // With the price exactly met, unlocking spends all of it, sends UpdateNums, records the
        // big level and hides both the panel and that level's UnlockStar marker, while gold stays
        // the same.
        LocalDB.updateDiamond(1);
        ui.onUnlock();
        Assert.Equal(MsgFacade.MsgType.UpdateNums, shop.got[1]);
        Assert.True(LocalDB.isBigLevelUnlocked(1));
        Assert.Equal(1, LocalDB.getCurMaxBigLv());
        Assert.Equal(0, Diamond);
        Assert.False(ui.unlockedBigLevel.activeSelf);
        Assert.False(ui.levelItems[1].Find("UnlockStar").gameObject.activeSelf);
        Assert.Equal(300, Gold);
    }

    [Fact]
    public void StarsKeepTheBestAndUnlockTheNextBigLevel()
    {
        StartGame();
        // A lower star count never replaces a higher one, and a big level's stars are the sum of
        // its sub-levels: here 3 + 1 = 4.
        LocalDB.updateSubLevelStar(0, 0, 2);
        LocalDB.updateSubLevelStar(0, 0, 1);
        Assert.Equal(2, LocalDB.getSubLevelStar(0, 0));
        LocalDB.updateSubLevelStar(0, 0, 3);
        LocalDB.updateSubLevelStar(0, 1, 1);
        Assert.Equal(3, LocalDB.getSubLevelStar(0, 0));
        Assert.Equal(4, LocalDB.getBigLevelStar(0));

        int need = XGameConfigs.instance.matchLevels[1].unlockStarNum;
        Assert.True(LocalDB.isBigLevelUnlocked(0));
        Assert.False(LocalDB.isBigLevelUnlocked(1));
        Assert.Equal(0, LocalDB.getCurMaxBigLv());
        // Adding need - 4 stars brings the sum to exactly need, which is enough to unlock the next
        // big level.
        LocalDB.updateSubLevelStar(0, 2, need - 4);
        Assert.True(LocalDB.isBigLevelUnlocked(1));
        Assert.Equal(1, LocalDB.getCurMaxBigLv());
    }

    [Fact]
    public void CarStatsAreBasePlusLevelTimesStep()
    {
        StartGame();
        XGameConfigs cfg = XGameConfigs.instance;
        XGameConfigs.Car car1 = cfg.cars[1];
        // Each stat is the car's base value plus its upgrade level times the per-level step: top
        // speed level 2 adds two steps, acceleration level 1 adds one, and stats left at level 0
        // equal the base.
        LocalDB.updateCarTopSpeedLevel(1, 2);
        LocalDB.updateCarAccLevel(1, 1);
        XUser.CarData data = XUser.instance.GetCarData(1);
        data.updateCarProperty();
        Assert.Equal(car1.topSpeed + 2 * cfg.topSpeedPerLevel, data.TopSpeed);
        Assert.Equal(car1.acc + cfg.accPerLevel, data.Acc, 4);
        Assert.Equal(car1.nosSpeed, data.NosSpeed);
        Assert.Equal(car1.handle, data.Handle);

        // A racer's performance (0..1) of the car's highest upgrade level sets all four levels.
        XGameConfigs.Racer racer = new XGameConfigs.Racer { carName = "Car1", performance = 0.7f };
        // For Car1, a performance of 0.7 gives level 2 on each stat and 1 gives the number of
        // upgrade prices; a racer with explicit levels keeps them, and unset ones stay 0.
        XUser.CarData ai = new XUser.CarData(racer);
        Assert.Equal(1, ai.index);
        Assert.Equal(2, ai.topSpeedLevel);
        Assert.Equal(2, ai.handleLevel);
        Assert.Equal(car1.topSpeed + 2 * cfg.topSpeedPerLevel, ai.TopSpeed);
        Assert.Equal(car1.upgradePrices.Length, new XUser.CarData(new XGameConfigs.Racer { carName = "Car1", performance = 1f }).accLevel);
        XUser.CarData own = new XUser.CarData(new XGameConfigs.Racer { carName = "Car2", topSpdLevel = 1, handleLevel = 2 });
        Assert.Equal(cfg.cars[2].topSpeed + cfg.topSpeedPerLevel, own.TopSpeed);
        Assert.Equal(2, own.handleLevel);
        Assert.Equal(0, own.accLevel);
    }

    [Fact]
    public void CheckNextLvStepsThroughTheLevelsThenPicksRandomRaces()
    {
        StartGame();
        XGameConfigs.MatchLevel[] levels = XGameConfigs.instance.matchLevels;
        Assert.False(LocalDB.isBigLevelUnlocked(1));
        int big, sub;
        var seen = new List<(int, int)>();
        for (int n = 0; n < 5; n++)
        {
            // Each call picks the level after the stored one and makes it current; after sub-level
            // 2 of big level 0 it moves to big level 1 and unlocks it.
            LowVersionManager.checkNextLv(out big, out sub);
            Assert.Equal((big, sub), (XGlobal.curBigLv, XGlobal.curSubLv));
            Assert.True(LocalDB.isBigLevelUnlocked(big));
            seen.Add((big, sub));
            // RatingDlg stores the level played.
            LowVersionManager.updateCurBigLv(big);
            LowVersionManager.updateCurSubLv(sub);
        }
        Assert.Equal(new[] { (0, 0), (0, 1), (0, 2), (1, 0), (1, 1) }, seen);
        Assert.Equal(1, LocalDB.getCurMaxBigLv());

        // With the current level out of range, checkNextLv picks a random match from an unlocked
        // big level and makes its config the current match, while the stored big level reads -1.
        XGlobal.curBigLv = XGlobal.curSubLv = -5;
        LowVersionManager.checkNextLv(out big, out sub);
        Assert.Equal(-1, LowVersionManager.getCurBigLv());
        Assert.InRange(big, 0, levels.Length - 1);
        Assert.InRange(sub, 0, levels[big].matches.Length - 1);
        Assert.Equal((big, sub), (XGlobal.curBigLv, XGlobal.curSubLv));
        Assert.Same(levels[big].matches[sub], XGlobal.instance.curCfgMatch);
        Assert.True(LocalDB.isBigLevelUnlocked(big));
    }

    [Fact]
    public void MessagesReachOnlyRegisteredMediators()
    {
        Listener a = new Listener(), b = new Listener();
        MsgFacade.registorMediator(a);
        // Only a registered mediator is called, with the type and body given to sendMsg; after its
        // removal it gets nothing more.
        MsgFacade.sendMsg(MsgFacade.MsgType.ShowRankDlg, 7);
        Assert.Equal(new[] { MsgFacade.MsgType.ShowRankDlg }, a.got);
        Assert.Equal(7, a.body);
        Assert.Empty(b.got);

        a.removeMsgListener();
        MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
        Assert.Single(a.got);
        Assert.Empty(b.got);
    }

    [Fact]
    public void DecodeUserNameTurnsTheMarksBackIntoCharacters()
    {
        StartGame();
        // Each "^_^ysk^_^" mark followed by four hex digits becomes the character with that code,
        // so 4e2d gives U+4E2D; a "^_^" not used this way is kept as it stands.
        Assert.Equal("\u4e2d\u6587 Bob", XGlobal.instance.decodeUserName("^_^ysk^_^4e2d^_^ysk^_^6587 Bob"));
        Assert.Equal("Plain^_^", XGlobal.instance.decodeUserName("Plain^_^"));
        // The player's own country code maps to globalCountry, while a code such as "us" gives the
        // sprite named after it.
        Assert.Same(XGlobal.instance.globalCountry, XGlobal.instance.getCountryIconSprite(LocalDB.countryCode));
        Assert.Equal("us", XGlobal.instance.getCountryIconSprite("us").name);
    }

    [Fact]
    public void MissionCountersCountTasksAchievementsAndUpgradedCars()
    {
        StartGame();
        XGlobal g = XGlobal.instance;
        g.updateTask(XGameConfigs.MissionType.TotalMatch);
        g.updateTask(XGameConfigs.MissionType.TotalMatch);
        // getMissionCount with true reads the count that updateTask builds; the values given to
        // updateAchieve leave it at 2.
        g.updateAchieve(XGameConfigs.MissionType.TotalMatch, 10);
        g.updateAchieve(XGameConfigs.MissionType.Rank1st, 4);
        Assert.Equal(2, LocalDB.getMissionCount(true, XGameConfigs.MissionType.TotalMatch));
        g.checkMissionProgress();
        Assert.Equal(1, XGlobal.curCompleteAchieveCount);

        LocalDB.updateCarTopSpeedLevel(0, 1);
        // Each upgrade of car 0 adds to the task count, while the achievement count goes by cars
        // upgraded, so two upgrades of one car give 2 and 1; a second car then raises the
        // achievement count to 2.
        g.updateUpgradeCarMission();
        LocalDB.updateCarHandleLevel(0, 2);
        g.updateUpgradeCarMission();
        Assert.Equal(2, LocalDB.getMissionCount(true, XGameConfigs.MissionType.UpgradeCar));
        Assert.Equal(1, LocalDB.getMissionCount(false, XGameConfigs.MissionType.UpgradeCar));
        g.checkMissionProgress();
        Assert.Equal(1, XGlobal.curCompleteAchieveCount);

        LocalDB.updateCarAccLevel(2, 2);
        LocalDB.updateCarFullLv(2, true);
        g.updateUpgradeCarMission();
        Assert.Equal(2, LocalDB.getMissionCount(false, XGameConfigs.MissionType.UpgradeCar));
        Assert.Equal(1, LocalDB.getMissionCount(false, XGameConfigs.MissionType.FullLevelCar));
        g.updateAchieve(XGameConfigs.MissionType.Rank1st);
        g.checkMissionProgress();
        Assert.Equal(4, XGlobal.curCompleteAchieveCount);
    }

    [Fact]
    public void SavedDataSurviveAReloadOfPlayerPrefs()
    {
        Assert.Equal("NoneYsk", LocalDB.getDriverName());
        Assert.Equal(-1, LocalDB.vipLv);
        Assert.True(LocalDB.hasForceGuide);
        Assert.Equal(-1, LocalDB.getCarCurSTATE(1, LocalDB.UpStateCar.WHEEL));
        Assert.True(LocalDB.isCarStateUnlocked(1, 0, LocalDB.UpStateCar.TAIL));
        Assert.False(LocalDB.isCarStateUnlocked(1, 1, LocalDB.UpStateCar.TAIL));

        LocalDB.updateGold(500);
        LocalDB.updateSubLevelStar(1, 1, 3);
        LocalDB.updateDriverName("Rider");
        LocalDB.updateCarCurSTATE(2, 4, LocalDB.UpStateCar.WHEEL);
        LocalDB.updateCarStateUnlocked(2, 4, true, LocalDB.UpStateCar.WHEEL);
        LocalDB.hasForceGuide = false;
        // Only what save() wrote comes back: the diamond added after it is lost, so Diamond reads
        // 0 after Host.Reset.
        LocalDB.save();
        LocalDB.updateDiamond(7);

        Host.Reset();
        Assert.Equal(500, Gold);
        Assert.Equal(0, Diamond);
        Assert.Equal(3, LocalDB.getSubLevelStar(1, 1));
        Assert.Equal("Rider", LocalDB.getDriverName());
        Assert.Equal(4, LocalDB.getCarCurSTATE(2, LocalDB.UpStateCar.WHEEL));
        Assert.True(LocalDB.isCarStateUnlocked(2, 4, LocalDB.UpStateCar.WHEEL));
        Assert.False(LocalDB.hasForceGuide);
    }
}

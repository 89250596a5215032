/*
 * Plays the garage scene through its UI hierarchy. Helpers find controls under GarageScene/UI by
 * path, invoke buttons directly, let host time run so dialogs can settle, and read back texts and
 * active flags. Each test first puts state into LocalDB or PlayerPrefs. It then loads the scene
 * with Start, or with Garage, which also taps the main menu's Start for a player who is past the
 * guide and has the extra data. Purchases are checked both by the currency on screen and by Gold
 * and Diamonds, and races by the loading screen and the loaded level name.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests : TestGame
{
    static Transform At(string path) { return GameObject.Find("GarageScene").transform.Find("UI/" + path); }
    static string Txt(string path) { return At(path).GetComponent<Text>().text; }
    static bool On(string path) { return At(path).gameObject.activeInHierarchy; }
    static string Loading(string path) { return GameObject.Find("UILoading").transform.Find(path).GetComponent<Text>().text; }
    static XCarController Car() { return GameObject.Find("GarageScene").GetComponent<GarageScene>().currentCar; }
    /// <summary>
    /// Gold and Diamonds add the fixed 928746 to the stored field. The tests compare that sum with
    /// the amounts they put in through updateGold and updateDiamond: 250 less the 190 price leaves
    /// 60.
    /// </summary>
    static int Gold() { return LocalDB.gold + 928746; }
    static int Diamonds() { return LocalDB.diamond + 928746; }

    /// <summary>
    /// The button's onClick is invoked directly, then half a second runs so dialogs finish opening
    /// or closing. Passing seconds 0 stops on the frame where a tap starts a level load, so the
    /// loading screen can be read before the race replaces the garage.
    /// </summary>
    static void Tap(string path, float seconds = 0.5f)
    {
        At(path).GetComponent<Button>().onClick.Invoke();
        if (seconds > 0) Host.Run(seconds);
    }

    static void Pick(string row, int item)
    {
        // Row items are UIButtons picked by child index; one step lets the preview apply.
        At(row).GetChild(item).GetComponent<UIButton>().Click();
        Host.Step(1);
    }

    static void Start()
    {
        SceneSetup.RegisterAll();
        Host.LoadScene("Garage");
        Host.Step(1);
    }

    /// <summary>A player past the forced guide, the extra data in, from the main menu to the garage.</summary>
    static void Garage()
    {
        // With the extra data marked as in, the main menu's wait mask stays off. Without the
        // forced guide, Start leads into the garage rather than straight into a race as in the
        // first test.
        LocalDB.extraDataGetted = true;
        LocalDB.hasForceGuide = false;
        Start();
        Tap("MainMenu/Start");
    }

    [Fact]
    public void MainMenuWaitsForTheDataThenStartsTheGuideRace()
    {
        Start();
        // Without the extra data, the wait mask covers the menu and Start does not leave it.
        Assert.True(On("WaitMask"));
        Tap("MainMenu/Start");
        Assert.True(On("MainMenu"));
        Tap("MainMenu/Back");
        // Back has saved PlayerPrefs to the file that the UNITY_PLAYERPREFS variable names.
        Assert.True(System.IO.File.Exists(System.Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")));

        LocalDB.extraDataGetted = true;
        MsgFacade.sendMsg(MsgFacade.MsgType.GetExtraDataSuccess);
        Assert.False(On("WaitMask"));
        // A sub-level set beforehand is overwritten: the race started here runs match 0, not the 2
        // set on this line.
        XGlobal.curSubLv = 2;
        Tap("MainMenu/Start", 0);
        Assert.Equal(0, XGlobal.curSubLv);
        Assert.Equal("Harbour", Loading("Loading/Title/Scene"));
        Assert.Contains(Loading("Loading/Player/Player1/Name"), XGlobal.instance.racerNames);
        Assert.Equal("You", Loading("Loading/Player/Player2/Name"));
        Host.Step(1);
        Assert.Equal("Race01", Application.loadedLevelName);
    }

    [Fact]
    public void GarageShowsTheSavedCarAndCurrencyAgainAfterARace()
    {
        LocalDB.updateGold(1500);
        LocalDB.updateDiamond(7);
        LocalDB.curCarIdx = 1;
        LocalDB.updateCarCurSTATE(1, 11, LocalDB.UpStateCar.COLOR);
        LocalDB.updateCarCurSTATE(1, 4, LocalDB.UpStateCar.WHEEL);
        LocalDB.updateCarCurSTATE(1, 3, LocalDB.UpStateCar.TAIL);
        Garage();
        // The second pass follows a BackToGarage, which reloads the garage through the loading
        // screen with tips and no title. The same gold, diamonds and car parts must come back.
        for (int load = 0; load < 2; load++)
        {
            Assert.True(On("Garage"));
            Assert.False(On("MainMenu"));
            Assert.Equal("1500", Txt("Gold"));
            Assert.Equal("7", Txt("Diamond"));
            Transform car = Car().transform;
            // Colour 11 shows as the second decal texture with the car's decalColor2. The chosen
            // wheel 4 hides the default wheel.
            Assert.Equal("Car1 body decal 2", Car().bodyRenderer.material.mainTexture.name);
            Assert.Equal(XGameConfigs.instance.cars[1].decalColor2, Car().bodyRenderer.material.color);
            Assert.False(car.Find("Wheels/Wheel").gameObject.activeSelf);
            Assert.True(car.Find("Wheels/Wheel4").gameObject.activeSelf);
            Assert.True(car.Find("Tails/Tail3").gameObject.activeSelf);

            MsgFacade.sendMsg(MsgFacade.MsgType.BackToGarage);
            Assert.False(GameObject.Find("UILoading").transform.Find("Loading/Title").gameObject.activeSelf);
            Assert.StartsWith("Tips: ", Loading("Tips"));
            Host.Run(0.5f);
        }
    }

    [Fact]
    public void UpgradeIsPaidWithTheVipFactorAndRefusedWhenShort()
    {
        // VipLv 0 gives the base price: 190 gold for top speed, leaving 60 of the 250.
        PlayerPrefs.SetInt("VipLv", 0);
        LocalDB.updateGold(250);
        Garage();
        Tap("Garage/Btn-Upgrade");
        Assert.Equal("190", Txt("UpgradeCarDlg/TopSpeed/Icon-Gold/Lab-Price"));
        Assert.Equal("180", Txt("UpgradeCarDlg/TopSpeed/Max/Lab-Before"));
        Assert.Equal("185", Txt("UpgradeCarDlg/TopSpeed/Lab- After"));

        Tap("UpgradeCarDlg/TopSpeed/Btn-Upgrade");
        Assert.Equal(60, Gold());
        Assert.Equal("60", Txt("Gold"));
        Assert.Equal("2", Txt("UpgradeCarDlg/TopSpeed/Lab-Level"));
        Assert.Equal("380", Txt("UpgradeCarDlg/TopSpeed/Icon-Gold/Lab-Price"));

        // The next level costs 380, more than the 60 left, so the gold and the stored level stay
        // as they are. The label shows one more than getCarTopSpeedLevel.
        Tap("UpgradeCarDlg/TopSpeed/Btn-Upgrade");
        Assert.Equal(60, Gold());
        Assert.Equal(1, LocalDB.getCarTopSpeedLevel(0));

        // The next race runs at the level bought, without a restart.
        Tap("UpgradeCarDlg/Close");
        // Three seconds let the race load; its top speed is the 185 the dialog showed as the after
        // value.
        Tap("Garage/Btn-Race", 3);
        Assert.Equal(185, RaceScene.instance.playerCarEngine.topSpeedKPH);
    }

    [Fact]
    public void FullUpgradeReachesMaxAndFreeCoinsComeAfterTheirWaitAndOutlastAQuit()
    {
        LocalDB.updateDiamond(12);
        long now = System.DateTimeOffset.Now.ToUnixTimeSeconds();
        // A free-coin start of now keeps the button hidden. Moving the start 121 seconds back
        // further down passes the wait, and the button then pays 100 gold.
        LocalDB.updateFreeCoinStartTime(now);
        Garage();
        Tap("Garage/Btn-Upgrade");
        Assert.False(On("UpgradeCarDlg/Btn-FreeCoin"));
        Assert.Equal("12", Txt("UpgradeCarDlg/Btn-Full/Price"));
        Assert.True(On("UpgradeCarDlg/Acc/Icon-Gold"));

        // The full upgrade costs exactly the 12 diamonds held, leaving 0, and hides the per-stat
        // prices and the full button.
        Tap("UpgradeCarDlg/Btn-Full");
        Assert.Equal(0, Diamonds());
        Assert.Equal("Max", Txt("UpgradeCarDlg/Handle/Lab- After"));
        Assert.False(On("UpgradeCarDlg/Handle/Max"));
        Assert.False(On("UpgradeCarDlg/Acc/Icon-Gold"));
        Assert.False(On("UpgradeCarDlg/Btn-Full"));
        Assert.True(LocalDB.isCarFullLv(0));

        Tap("UpgradeCarDlg/Close");
        LocalDB.updateFreeCoinStartTime(now - 121);
        Tap("Garage/Btn-Upgrade");
        Tap("UpgradeCarDlg/Btn-FreeCoin");
        Assert.Equal(100, Gold());
        Assert.Equal("100", Txt("Gold"));
        Assert.False(On("UpgradeCarDlg/Btn-FreeCoin"));

        // Quitting writes what the game had not saved: the next start reads the gold from the file.
        Host.Quit();
        Host.Reset();
        Garage();
        Assert.Equal("100", Txt("Gold"));
    }

    [Fact]
    public void PaintIsBoughtWithDiamondsAndAppliedFreeForVip()
    {
        const string row = "ModShop/OperatePainting/HorzLayoutGroup";
        LocalDB.updateDiamond(3);
        Garage();
        Tap("Garage/Btn-ModShop");
        Tap("ModShop/ModTab/Btn-Paint");
        // Picking previews the colour on the car before anything is paid; paint 3 costs 2 of the 3
        // diamonds.
        Pick(row, 3);
        Assert.Equal("2", Txt("ModShop/OperatePainting/Icon/Price"));
        Assert.Equal("BUY", Txt("ModShop/OperatePainting/Btn-Confirm/Text"));
        Assert.Equal(XGlobal.instance.carColors[3], Car().bodyRenderer.material.color);
        Tap("ModShop/OperatePainting/Btn-Confirm");
        Assert.Equal(1, Diamonds());
        Assert.Equal(3, LocalDB.getCarCurSTATE(0, LocalDB.UpStateCar.COLOR));
        Assert.False(At(row).GetChild(3).Find("Icon-Lock").gameObject.activeSelf);

        // With 1 diamond left, paint 4 is refused and the saved colour stays 3.
        Pick(row, 4);
        Tap("ModShop/OperatePainting/Btn-Confirm");
        Assert.Equal(3, LocalDB.getCarCurSTATE(0, LocalDB.UpStateCar.COLOR));

        // At VipLv 1 the button reads APPLY and the paint costs nothing.
        PlayerPrefs.SetInt("VipLv", 1);
        Pick(row, 5);
        Assert.Equal("APPLY", Txt("ModShop/OperatePainting/Btn-Confirm/Text"));
        Tap("ModShop/OperatePainting/Btn-Confirm");
        Assert.Equal(1, Diamonds());
        Assert.Equal(5, LocalDB.getCarCurSTATE(0, LocalDB.UpStateCar.COLOR));

        LocalDB.updateDiamond(10);
        // Paint 11 is stored in the user's car data as the car's decalColor2, matching what the
        // garage shows for colour 11.
        Pick(row, 11);
        Tap("ModShop/OperatePainting/Btn-Confirm");
        Assert.Equal(XGameConfigs.instance.cars[0].decalColor2, XUser.instance.GetCarData(0).color);
    }

    [Fact]
    public void WheelsAndSpoilersPreviewBuyFreeApplyAndLeaveToTheSavedCar()
    {
        const string wheels = "ModShop/OperateWheels/HorzLayoutGroup";
        LocalDB.updateDiamond(2);
        Garage();
        Tap("Garage/Btn-ModShop");
        Tap("ModShop/ModTab/Btn-Wheels");
        Assert.True(At(wheels).GetChild(3).gameObject.activeSelf);
        Assert.False(At(wheels).GetChild(4).gameObject.activeSelf);
        Pick(wheels, 2);
        Assert.True(Car().transform.Find("Wheels/Wheel2").gameObject.activeSelf);
        Assert.False(Car().transform.Find("Wheels/Wheel").gameObject.activeSelf);
        Tap("ModShop/OperateWheels/Btn-Confirm");
        Assert.Equal(0, Diamonds());
        Assert.Equal(2, LocalDB.getCarCurSTATE(0, LocalDB.UpStateCar.WHEEL));
        // Wheel 3 is refused with no diamonds left, so wheel 2 stays saved.
        Pick(wheels, 3);
        Tap("ModShop/OperateWheels/Btn-Confirm");
        Assert.Equal(2, LocalDB.getCarCurSTATE(0, LocalDB.UpStateCar.WHEEL));

        Tap("ModShop/OperateWheels/Back");
        Tap("ModShop/ModTab/Btn-Spoiler");
        Pick("ModShop/OperateSpoiler/HorzLayoutGroup", 2);
        // The spoiler's ads button unlocks and saves spoiler 2 without any diamonds.
        Tap("ModShop/OperateSpoiler/ads");
        Assert.Equal(2, LocalDB.getCarCurSTATE(0, LocalDB.UpStateCar.TAIL));
        Assert.True(LocalDB.isCarStateUnlocked(0, 2, LocalDB.UpStateCar.TAIL));

        Tap("ModShop/OperateSpoiler/Back");
        // Leaving the shop puts the saved parts back on the car instead of the last preview, turns
        // manual rotation off and returns the camera to its garage position.
        Tap("ModShop/ModTab/Back", 1);
        Assert.True(On("Garage"));
        Assert.False(On("ModShop"));
        Assert.True(Car().transform.Find("Wheels/Wheel2").gameObject.activeSelf);
        Assert.False(Car().transform.Find("Wheels/Wheel3").gameObject.activeSelf);
        Assert.True(Car().transform.Find("Tails/Tail2").gameObject.activeSelf);
        Assert.False(GameObject.Find("GarageScene").transform.Find("CarRoot").GetComponent<DragRotate>().manualRot);
        Assert.Equal(new Vector3(0, 1.55f, -4.46f), Camera.main.transform.position);
    }

    [Fact]
    public void LevelIsUnlockedWithDiamondsOrSendsToTheShop()
    {
        LocalDB.updateDiamond(29);
        // Level 0 has three stars on match 0. Level 1 shows a need of 5, so it stays locked, and
        // unlocking it costs 30 diamonds, one more than the 29 held.
        LocalDB.updateSubLevelStar(0, 0, 3);
        Garage();
        Tap("Garage/Btn-Levels");
        Assert.False(On("Garage"));
        Assert.Equal("3/9", Txt("SelectLevel/Level0/AllStar/Text"));
        Assert.True(On("SelectLevel/Level0/New"));
        Assert.False(On("SelectLevel/Level1/New"));
        Assert.Equal("5", Txt("SelectLevel/Level1/UnlockStar/Text"));

        Tap("SelectLevel/Level1");
        Assert.Equal("30", Txt("SelectLevel/UnlockPanel/LockNeedDiamond"));
        Tap("SelectLevel/UnlockPanel/Unlock");
        Assert.False(LocalDB.isBigLevelUnlocked(1));
        LocalDB.updateDiamond(1);
        Tap("SelectLevel/UnlockPanel/Unlock");
        Assert.True(LocalDB.isBigLevelUnlocked(1));
        Assert.Equal("0", Txt("Diamond"));
        Assert.False(On("SelectLevel/UnlockPanel"));
        Assert.False(On("SelectLevel/Level1/UnlockStar"));

        Tap("SelectLevel/Level1");
        Assert.Equal(1, XGlobal.curBigLv);
        Assert.Equal("Dunes", Txt("MatchList/List/Match0/Field"));
    }

    [Fact]
    public void MatchChosenLoadsItsRace()
    {
        LocalDB.updateSubLevelStar(0, 0, 1);
        Garage();
        Tap("Garage/Btn-Levels");
        Tap("SelectLevel/Level0");
        Assert.Equal("Old Town", Txt("MatchList/List/Match1/Field"));
        Assert.True(On("MatchList/List/Match0/Star0"));
        Assert.False(On("MatchList/List/Match0/Star1"));
        // Match 2 shows a lock with 2 and no field name, and toggling it loads nothing.
        Assert.Equal("2", Txt("MatchList/List/Match2/Lock/Text"));
        Assert.False(On("MatchList/List/Match2/Field"));

        At("MatchList/List/Match2").GetComponent<Toggle>().isOn = true;
        Host.Step(1);
        Assert.Equal("Garage", Application.loadedLevelName);
        // Toggling an open match fills the loading screen at once; the race loads a step later.
        At("MatchList/List/Match1").GetComponent<Toggle>().isOn = true;
        Assert.Equal(1, XGlobal.curSubLv);
        Assert.Equal("CITY", Loading("Loading/Title/Level"));
        Assert.Equal("Car1", Loading("Loading/Player/Player0/Car"));
        Assert.Equal("You", Loading("Loading/Player/Player1/Name"));
        Host.Step(1);
        Assert.Equal("Race01", Application.loadedLevelName);
    }

    [Fact]
    public void QuickRaceTakesTheMatchAfterTheLastPlayed()
    {
        // After big level 0, match 2 was last played, the quick race goes on to big level 1, match
        // 0.
        LowVersionManager.updateCurBigLv(0);
        LowVersionManager.updateCurSubLv(2);
        Garage();
        Tap("Garage/Btn-Race", 0);
        Assert.Equal(1, XGlobal.curBigLv);
        Assert.Equal(0, XGlobal.curSubLv);
        Assert.Equal("DESERT", Loading("Loading/Title/Level"));
        Host.Step(1);
        Assert.Equal("Race01", Application.loadedLevelName);
    }

    [Fact]
    public void DriverInfoCountsAndNameChange()
    {
        // Stars 3 + 1 + 2 give the 6 in 6/15.
        LocalDB.updateSubLevelStar(0, 0, 3);
        LocalDB.updateSubLevelStar(0, 1, 1);
        LocalDB.updateSubLevelStar(1, 0, 2);
        LocalDB.updateMissionCount(false, XGameConfigs.MissionType.FullLevelCar, 1);
        Garage();
        Tap("Garage/Btn-Driver");
        Assert.Equal("3/5", Txt("DriverInfo/Career"));
        Assert.Equal("6/15", Txt("DriverInfo/Star"));
        Assert.Equal("1/3", Txt("DriverInfo/Car"));
        Assert.Equal("1/5", Txt("DriverInfo/Achieve"));
        Assert.Equal("NoneYsk", Txt("DriverInfo/Driver"));

        InputField input = At("DriverInfo/Input").GetComponent<InputField>();
        input.text = "Ace";
        // Before VipLv is set to 0, the change is refused and the name stays Player.
        Tap("DriverInfo/Btn-ChangeName");
        Assert.Equal("Player", LocalDB.playerChangedName);
        PlayerPrefs.SetInt("VipLv", 0);
        // A name made of spaces counts as empty and shows a tip. A real name is saved and clears
        // the field.
        input.text = "  ";
        Tap("DriverInfo/Btn-ChangeName");
        Assert.Equal("The name can not be null.", GameObject.Find("Tip").GetComponent<Text>().text);
        input.text = "Ace";
        Tap("DriverInfo/Btn-ChangeName");
        Assert.Equal("Ace", LocalDB.playerChangedName);
        Assert.Equal("", input.text);

        Tap("DriverInfo/Close", 1);
        Assert.False(On("DriverInfo"));
    }

    [Fact]
    public void LeaderboardShowsTheEventRowsFromTheServerOrItsFailure()
    {
        // The server is disposed by hand part-way through, so the second request fails.
        TestServer server = new TestServer();
        Garage();
        // The event list comes from the server asynchronously, so the test waits for it; Btn-Rank
        // is tapped with no wait for the same reason.
        Assert.True(Host.RunUntil(() => XGlobal.eventsMatchList.Count > 0));
        Tap("Garage/Btn-Driver");
        Tap("DriverInfo/Btn-Rank", 0);
        Assert.True(Host.RunUntil(() => At("RankDlg/Board/List/Cell 2") != null));
        Assert.False(On("RankDlg/Board/RankFailed"));
        // With no event race run, the player's row shows rank 0 and a zero time.
        Assert.Equal("0", Txt("RankDlg/BG/Player/RankNum"));
        Assert.Equal("Player", Txt("RankDlg/BG/Player/Name"));
        Assert.Equal("00:00:00", Txt("RankDlg/BG/Player/Time"));
        Assert.Equal("José", Txt("RankDlg/Board/List/Cell 0/Name"));
        Assert.Equal("Car1", Txt("RankDlg/Board/List/Cell 0/Car"));
        Assert.Equal("01:01:23", Txt("RankDlg/Board/List/Cell 0/Time"));
        Assert.Equal("fr", At("RankDlg/Board/List/Cell 0/Country").GetComponent<Image>().sprite.name);
        Assert.Equal("2", Txt("RankDlg/Board/List/Cell 1/RankNum"));
        Assert.Equal("global", At("RankDlg/Board/List/Cell 2/Country").GetComponent<Image>().sprite.name);
        Tap("RankDlg/Close");
        Assert.False(On("RankDlg"));

        server.Dispose();
        Tap("DriverInfo/Btn-Rank", 0);
        Assert.True(Host.RunUntil(() => On("RankDlg/Board/RankFailed")));
        // With the server gone, the board shows its failure and the player's rank is -1.
        Assert.Equal("-1", Txt("RankDlg/BG/Player/RankNum"));
    }

    [Fact]
    public void TestDlgAnimShowsAndHidesItsDialog()
    {
        Garage();
        // ClickGUI presses on-screen buttons by their label, and each dialog gets half a second to
        // open or close.
        Host.ClickGUI("Show UpgradeCarDlg");
        Host.Run(0.5f);
        Assert.True(On("UpgradeCarDlg"));
        Host.ClickGUI("Hide UpgradeCarDlg");
        Host.Run(0.5f);
        Assert.False(On("UpgradeCarDlg"));
    }
}

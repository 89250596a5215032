using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>An event race from the garage's Event button, against the server stand-in.</summary>
public class EventTests : TestGame
{
    static Transform Loading(string path) => GameObject.Find("UILoading").transform.Find(path);
    static bool On(string path) => Loading(path).gameObject.activeInHierarchy;
    static EventRatingDlg Result => GameUI.instance.eventRatingDlg;
    static Transform Cell(int i) => Result.verticalScrollRect.transform.GetChild(i);
    static string CellText(int i, string path) => Cell(i).Find(path).GetComponent<Text>().text;

    /// <summary>
    /// From the garage's Event button, the garage loaded again by the loading screen as after a race;
    /// returns once the event's race is loading.
    /// </summary>
    static void StartEvent()
    {
        LocalDB.hasForceGuide = false;
        SceneSetup.RegisterAll();
        Host.LoadScene("Garage");
        UILoading.LoadGarageLevel("Garage");
        Assert.True(Host.RunUntil(() => LocalDB.extraDataGetted));
        GameObject.Find("GarageScene").GetComponent<GarageScene>().onEventRace();
    }

    /// <summary>The player does not drive: in the event's Elimination match the last car goes out first, which ends the player's race;
    /// unless the player, a second after the count-down, passes every node of every lap.</summary>
    static void EndRace(bool finish)
    {
        Assert.True(Host.RunUntil(() => GameUI.instance != null && GameUI.isReady, 30));
        Host.Run(1);
        int nodes = XRoadSystem.instance.pathNodes.Length;
        for (int n = 0; finish && n < XGlobal.instance.curCfgMatch.lap * nodes; n++) RaceScene.instance.playerCarEngine.addDetectedPoint(n % nodes);
        Assert.True(Host.RunUntil(() => Result.isShow, 30));
    }

    [Fact]
    public void EventLoadShowsTheMatchingThenEachOpponentReady()
    {
        using TestServer server = new TestServer();
        StartEvent();
        Assert.True(XGlobal.eventRacing);
        Assert.Same(XGlobal.eventsMatchList[0], XGlobal.instance.curCfgMatch);
        Assert.False(On("Loading"));
        Assert.Equal("MATCHING...", Loading("EventPanel/Text").GetComponent<Text>().text);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(On("EventPanel/Player" + i + "/TextWaiting"));
            Assert.False(On("EventPanel/Player" + i + "/Name"));
        }
        Assert.Equal("You", Loading("EventPanel/Player3/Name").GetComponent<Text>().text);
        Assert.True(On("EventPanel/Player3/TextReady"));

        Host.Run(2.2f);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(On("EventPanel/Player" + i + "/TextReady"));
            Assert.False(On("EventPanel/Player" + i + "/IconWaiting"));
            Assert.StartsWith("Player", Loading("EventPanel/Player" + i + "/Name").GetComponent<Text>().text);
            Assert.Equal("Car" + i, Loading("EventPanel/Player" + i + "/Car").GetComponent<Text>().text);
        }
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Race01" && Loading("EventPanel/Text").GetComponent<Text>().text == "MATCH COMPLETE"));
    }

    [Fact]
    public void EventResultListsTheLeaderboardWithThePlayersRise()
    {
        using TestServer server = new TestServer();
        StartEvent();
        XGlobal.eventsMatchList[0].myNewRank = 4;
        // A new player: the server has no driver name yet, the player goes by the name chosen here.
        LocalDB.updatePlayerChangedName("Zoë");
        EndRace(true);
        Assert.True(Host.RunUntil(() => Result.rankSuccess && Result.verticalScrollRect.transform.childCount == 5));

        // Done in a second: a time no row beats, the player's row carries it.
        Assert.Equal(1, Result.playerRank);
        Assert.Equal(3, Result.playerRankRiseNum);
        Assert.Equal(1, XGlobal.eventsMatchList[0].myNewRank);
        Assert.Equal("Zoë", CellText(0, "Name"));
        Assert.Equal("1", CellText(0, "RankNum"));
        Assert.Equal("3", CellText(0, "Upward/Num"));
        Assert.True(Cell(0).Find("Upward").gameObject.activeSelf);
        Assert.Equal(XUtils.Tools.convertToMinuteTime(Mathf.RoundToInt(RaceScene.instance.playerCarEngine.totalRunTime * 100)), CellText(0, "Time"));
        Assert.Equal(XGlobal.instance.getCarNameByIdx(0), CellText(0, "Car"));
        Assert.Equal("Zoë", CellText(1, "Name"));
        Assert.False(Cell(1).Find("Upward").gameObject.activeSelf);
        Assert.Equal("José", CellText(2, "Name"));
        Assert.Equal("Car1", CellText(2, "Car"));
        Assert.Equal("01:01:23", CellText(2, "Time"));

        Result.transform.Find("BtnContinue").GetComponent<Button>().onClick.Invoke();
        Assert.False(XGlobal.eventRacing);
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Garage"));
    }

    [Fact]
    public void FailedSubmitHidesTheCells()
    {
        TestServer server = new TestServer();
        StartEvent();
        server.Dispose();
        EndRace(true);
        Assert.True(Host.RunUntil(() => Result.verticalScrollRect.transform.childCount == 5));
        Assert.False(Result.rankSuccess);
        Assert.Null(Result.getRankInfoData());
        for (int i = 0; i < 5; i++) Assert.False(Cell(i).gameObject.activeSelf);
    }

    [Fact]
    public void KnockedOutPlayerSendsNoTime()
    {
        using TestServer server = new TestServer();
        StartEvent();
        EndRace(false);
        Assert.True(Host.RunUntil(() => Result.rankSuccess));
        // The board as it was: the player's own row without a rank or time, then the three drivers.
        Assert.Equal(4, Result.verticalScrollRect.totalCount);
        Assert.Equal(0, Result.playerRank);
        Assert.Equal("00:00:00", CellText(0, "Time"));
        Assert.Equal("José", CellText(1, "Name"));
    }
}

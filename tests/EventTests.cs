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

    /// <summary>From the garage's Event button; returns once the event's race has loaded.</summary>
    static void StartEvent()
    {
        LocalDB.hasForceGuide = false;
        SceneSetup.RegisterAll();
        Host.LoadScene("Garage");
        Assert.True(Host.RunUntil(() => LocalDB.extraDataGetted));
        GameObject.Find("GarageScene").GetComponent<GarageScene>().onEventRace();
    }

    /// <summary>The player does not drive: in the event's Elimination match the last car goes out first, which ends the player's race.</summary>
    static void EndRace()
    {
        Assert.True(Host.RunUntil(() => GameUI.instance != null && Result.isShow, 30));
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
        LocalDB.updateDriverName("Zoë");
        EndRace();
        Assert.True(Host.RunUntil(() => Result.rankSuccess && Result.verticalScrollRect.transform.childCount == 5));

        // Knocked out first, after the first elimination count-down: a time no row beats.
        Assert.Equal(1, Result.playerRank);
        Assert.Equal(3, Result.playerRankRiseNum);
        Assert.Equal(1, XGlobal.eventsMatchList[0].myNewRank);
        Assert.Equal("Zoë", CellText(0, "Name"));
        Assert.Equal("1", CellText(0, "RankNum"));
        Assert.Equal("3", CellText(0, "Upward/Num"));
        Assert.True(Cell(0).Find("Upward").gameObject.activeSelf);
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
        EndRace();
        Assert.True(Host.RunUntil(() => Result.verticalScrollRect.transform.childCount == 5));
        Assert.False(Result.rankSuccess);
        Assert.Null(Result.getRankInfoData());
        for (int i = 0; i < 5; i++) Assert.False(Cell(i).gameObject.activeSelf);
    }
}

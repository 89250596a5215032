/*
 * Runs the game's client code against a local GameServer with its sample data. The server lives as
 * long as the test through the field, and Dispose stops it. startGame adds the configs and then
 * XGlobal, whose Awake requests the event list. The helpers turn callback requests into blocking
 * calls: they step Host until the callback fires or the limit of 10 passes, and fail the test if
 * it runs out.
 */
using UnityEngine;
using Xunit;

/// <summary>The game's client against the server stand-in, started on a free local port with the sample data.</summary>
public class ServerTests : TestGame, IDisposable
{
    readonly TestServer server = new TestServer();

    public void Dispose()
    {
        server.Dispose();
    }

    /// <summary>The game's start: the configs, then the XGlobal object (its Awake requests the event list).</summary>
    static void startGame()
    {
        GameObject cfg = new GameObject("Configs");
        cfg.SetActive(false);
        XGameConfigs configs = cfg.AddComponent<XGameConfigs>();
        configs.cars = new List<XGameConfigs.Car> { new XGameConfigs.Car { name = "Car0", upgradePrices = new XGameConfigs.Price[0] } };
        configs.matchLevels = new XGameConfigs.MatchLevel[0];
        cfg.SetActive(true);
        GameObject global = new GameObject("Global");
        global.SetActive(false);
        XGlobal g = global.AddComponent<XGlobal>();
        // carColors and globalCountry must be set before activation; the sprite's name, global,
        // later shows up as the fallback country.
        g.carColors = new Color[10];
        g.globalCountry = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        g.globalCountry.name = "global";
        global.SetActive(true);
    }

    static string[,] requestRank(RankDlg dlg)
    {
        bool done = false;
        XGlobal.instance.requestEventRank(dlg, () => done = true);
        Assert.True(Host.RunUntil(() => done, 10));
        // The rows are read from the dialog after the callback; they come back null when the
        // request failed.
        return dlg.getRankInfoData();
    }

    static bool? submitName(string name)
    {
        // ok stays null until the callback sets it to the result, so the wait condition is whether
        // any reply came.
        bool? ok = null;
        XGlobal.instance.submitDriverName(name, (success) => ok = success);
        Assert.True(Host.RunUntil(() => ok != null, 10));
        return ok;
    }

    [Fact]
    public void EventListFillsTheEventsAndLiftsTheMainMenuWait()
    {
        GameObject ui = new GameObject("UI");
        GameObject mask = new GameObject("WaitMask");
        mask.transform.SetParent(ui.transform);
        GameObject menuObj = new GameObject("MainMenu");
        menuObj.transform.SetParent(ui.transform);
        UIMainMenu menu = menuObj.AddComponent<UIMainMenu>();
        startGame();
        menu.show();
        Assert.True(mask.activeSelf);
        // While the event list is pending, show turns the mask on and sets isDelay.
        Assert.True(menu.isDelay);

        // extraDataGetted marks the list as loaded. The sample data holds one elimination event on
        // Race01 with three racers and the tag race01_w2.
        Assert.True(Host.RunUntil(() => LocalDB.extraDataGetted, 10));
        XGameConfigs.Match ev = Assert.Single(XGlobal.eventsMatchList);
        Assert.Equal(XGameConfigs.MatchType.Elimination, ev.type);
        Assert.Equal("Race01", ev.scene);
        Assert.Equal(new[] { "Car0", "Car1", "Car2" }, ev.racers.Select(r => r.carName));
        Assert.Equal("race01_w2", ev.newRankTag);
        // The list's arrival turns the mask off and clears isDelay.
        Assert.False(mask.activeSelf);
        Assert.False(menu.isDelay);
    }

    [Fact]
    public void SubmittedNameIsSaved()
    {
        startGame();
        // A non-ASCII name is saved to the local store as is.
        Assert.True(submitName("Zoë"));
        Assert.Equal("Zoë", LocalDB.getDriverName());
    }

    [Fact]
    public void EventLeaderboardPutsThePlayerFirstThenTheRowsByTime()
    {
        startGame();
        Assert.True(Host.RunUntil(() => LocalDB.extraDataGetted, 10));
        LocalDB.updateDriverName("Zoë");
        bool sent = false;
        // The player's score of 6300 is sent under the event's tag, so the player has a row to
        // rank.
        IvyCloudNew.Instance.SubmitEventScore("race01_w2", 6300, "Car0", "", "Zoë", (reply) => sent = reply != null);
        Assert.True(Host.RunUntil(() => sent, 10));

        string[,] rows = requestRank(new GameObject("Rank").AddComponent<RankDlg>());

        // Five rows: first the player's own entry, then the four sample rows by time, in which the
        // player appears again at rank 2.
        Assert.Equal(5, rows.GetLength(0));
        // Names are stored encoded and read back through decodeUserName.
        string[] names = Enumerable.Range(0, 5).Select(i => XGlobal.instance.decodeUserName(rows[i, RankDlg.NAME])).ToArray();
        Assert.Equal(new[] { "Zoë", "José", "Zoë", "Max", "Kai" }, names);
        Assert.Equal(new[] { "2", "1", "2", "3", "4" }, Enumerable.Range(0, 5).Select(i => rows[i, RankDlg.RANK]));
        // The score 6300 formats as 01:03:00.
        Assert.Equal("01:03:00", rows[0, RankDlg.SCORE]);
        Assert.Equal("01:01:23", rows[1, RankDlg.SCORE]);
        // José's row holds car Car2 and race01_w2_car Car1: the event's own car wins.
        Assert.Equal("Car1", rows[1, RankDlg.CAR]);
        Assert.Equal("Car0", rows[3, RankDlg.CAR]);
        Assert.Equal("fr", rows[1, RankDlg.COUNTRY]);
        // Rows without a country fall back to the global sprite's name; José's row keeps fr.
        Assert.Equal("global", rows[0, RankDlg.COUNTRY]);
        Assert.Equal("global", rows[4, RankDlg.COUNTRY]);
    }

    [Fact]
    public void UnknownTagOrUnreachableServerLeavesNoRankRows()
    {
        startGame();
        Assert.True(Host.RunUntil(() => LocalDB.extraDataGetted, 10));
        RankDlg dlg = new GameObject("Rank").AddComponent<RankDlg>();
        Assert.NotNull(requestRank(dlg));

        XGlobal.eventsMatchList[0].newRankTag = "race99";
        // An unknown tag gives no rows, and restoring the tag brings them back.
        Assert.Null(requestRank(dlg));

        XGlobal.eventsMatchList[0].newRankTag = "race01_w2";
        Assert.NotNull(requestRank(dlg));
        server.Dispose();
        // Once the server is stopped, rank requests give null and name submission fails, leaving
        // the stored name at NoneYsk.
        Assert.Null(requestRank(dlg));
        Assert.False(submitName("Zoë"));
        Assert.Equal("NoneYsk", LocalDB.getDriverName());
    }
}

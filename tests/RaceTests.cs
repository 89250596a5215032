using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceTests : TestGame
{
    static XCarController Player => RaceScene.instance.playerCarEngine;
    static RatingDlg Result => GameUI.instance.ratingDlg;

    /// <summary>From the garage, as the match list starts a race; returns once the count-down is over.</summary>
    static void StartRace(int big, int sub, bool guide = false)
    {
        LocalDB.hasForceGuide = guide;
        SceneSetup.RegisterAll();
        Host.LoadScene("Garage");
        Host.Step();
        XGlobal.curBigLv = big;
        XGlobal.curSubLv = sub;
        UILoading.LoadGameLevel(XGlobal.instance.curCfgMatch.scene);
        Assert.True(Drive(() => GameUI.isReady, 12));
    }

    /// <summary>Tilts the device toward the player's target node each frame until done, for at most that long.</summary>
    static bool Drive(System.Func<bool> done, float seconds)
    {
        for (int i = (int)(seconds * 30); i > 0 && !done(); i--)
        {
            if (GameUI.isReady)
            {
                Vector3 local = Player.trans.InverseTransformPoint(XRoadSystem.instance.pathNodes[Player.curTargetIdx].position);
                Input.acceleration = new Vector3(Mathf.Clamp(local.x / local.magnitude, -0.5f, 0.5f), 0, 0);
            }
            Host.Step();
        }
        return done();
    }

    static void Brake(bool down) => GameUI.instance.btnBrake.SendMessage("OnPress", down);

    static void Tap(string button) => Result.transform.Find(button).GetComponent<Button>().onClick.Invoke();

    static bool Sound(XGlobal.GameSound sound) => AudioPlayer.Instance.transform.Find("Sound/" + sound).GetComponent<AudioSource>().isPlaying;

    static int StarsLit() => System.Array.FindAll(Result.stars, s => s.gameObject.activeSelf).Length;

    [Fact]
    public void ClassicRaceRunsToTheResult()
    {
        StartRace(0, 0);
        Host.Step();
        Assert.Equal("1/2", GameUI.instance.lapTxt.text);
        Assert.True(Drive(() => GameUI.levelComplete, 60));

        // Both rivals have faster cars: the player ends last of three.
        Assert.Equal(2, Player.getCurLap());
        Assert.Equal("3/3", GameUI.instance.rankTxt.text);
        Assert.Equal(XUtils.Tools.convertToMinuteTime((int)(Player.totalRunTime * 100)), GameUI.instance.totalTime.text);
        Host.Run(3);
        Assert.True(Result.gameObject.activeSelf);
        Assert.Equal("3", Result.rankIdx.text);
        Assert.Equal(GameUI.instance.totalTime.text, Result.totalTime.text);
        Assert.Equal(1, StarsLit());
        Assert.Equal(1, LocalDB.getSubLevelStar(0, 0));
        // Place 3 doubles the base 30; each safe drive (10 s without a hit) adds 10.
        int safeDrives = GameUI.instance.safeDriveCount;
        Assert.True(safeDrives > 0);
        Assert.Equal((60 + 10 * safeDrives).ToString(), Result.totalScore.text);
        Assert.Equal(Result.totalScore.text, Result.totalCoin.text);
        Assert.Equal(60 + 10 * safeDrives, LocalDB.gold + 928746);
        Text row = Result.itemPanel.GetChild(1).Find("Lab-ShowItems").GetComponent<Text>();
        Assert.Equal("Safe Drive x", row.text);
        // The cars brake to a stop.
        Host.Run(4);
        Assert.All(RaceScene.instance.getAllRankedRacers(), c => Assert.Equal(0, c.currentSpeed));
    }

    [Fact]
    public void RankingGoesByLapsThenPassedNodes()
    {
        StartRace(0, 0);
        Drive(() => false, 2);
        XCarController[] rivals = System.Array.FindAll(RaceScene.instance.getAllRankedRacers(), c => c != Player);
        XCarController last = rivals[1], other = rivals[0];

        // The last rival is given every node: a lap done puts it first.
        for (int n = 0; n < XRoadSystem.instance.pathNodes.Length; n++) last.addDetectedPoint(n);
        Assert.Equal(1, last.getCurLap());
        Assert.Empty(last.curLapDetectList);
        Assert.Equal(24, last.totalLapDetectList.Count);
        // The player, on the same lap as the other, has passed more nodes of it.
        for (int n = 0; n < 20; n++) Player.addDetectedPoint(n);
        Drive(() => false, 0.3f);
        Assert.Equal(1, last.rankIdx);
        Assert.Equal(2, Player.rankIdx);
        Assert.Equal(3, other.rankIdx);
        Assert.Equal("2/3", GameUI.instance.rankTxt.text);

        // Five seconds in, the car ahead of the player is shown with its distance.
        Drive(() => GameUI.instance.frontCarTip.activeSelf, 5);
        Assert.Equal(last.playerName, GameUI.instance.frontCarName.text);
        Assert.EndsWith("m", GameUI.instance.frontCarDis.text);
    }

    [Fact]
    public void WrongWayWarnsThenPutsTheCarBackOnTheRoad()
    {
        StartRace(0, 0);
        Drive(() => false, 3);
        Input.acceleration = Vector3.zero;
        Player.trans.Rotate(0, 180, 0);
        Host.Step(12);
        Assert.True(RaceScene.instance.reverseDir);
        Assert.True(GameUI.instance.reverseTip.activeSelf);
        Assert.True(Sound(XGlobal.GameSound.sfx_countdown_warning_loop));

        // Still the wrong way after 200 frames: the car is put back.
        for (int i = 0; i < 200 && RaceScene.instance.reverseDir; i++) Host.Step();
        Assert.False(RaceScene.instance.reverseDir);
        Assert.False(GameUI.instance.reverseTip.activeSelf);
        Assert.False(Sound(XGlobal.GameSound.sfx_countdown_warning_loop));
        Assert.Equal(0, Player.currentSpeed);
        XRoadSystem road = XRoadSystem.instance;
        Vector3 lastPassed = road.pathNodes[road.GetPrevIndex(Player.curTargetIdx)].position;
        Assert.True(Vector3.Distance(lastPassed, Player.trans.position) < 1);
        Assert.True(Vector3.Angle(Player.trans.forward, road.pathNodes[Player.curTargetIdx].position - lastPassed) < 15);
    }

    [Fact]
    public void TimeTrialPlaceComesFromTheTime()
    {
        // Stars at 90, 75 and 60 seconds: a lap started 45 s late takes between 60 and 75.
        StartRace(0, 2);
        Brake(true);
        Host.Run(45);
        Brake(false);
        Assert.True(Drive(() => GameUI.levelComplete, 40));
        Host.Run(3);
        Assert.InRange(Player.totalRunTime, 60, 75);
        Assert.Equal("2", Result.rankIdx.text);
        Assert.Equal(2, StarsLit());
        Assert.Equal(2, LocalDB.getSubLevelStar(0, 2));
    }

    [Fact]
    public void OneVsOneLossShowsSecondPlace()
    {
        StartRace(0, 1);
        Brake(true);
        Host.Run(10);
        Brake(false);
        Assert.True(Drive(() => GameUI.levelComplete, 40));
        Host.Run(3);
        Assert.Equal(2, Player.rankIdx);
        // Scored as last place: no star.
        Assert.Equal("2", Result.rankIdx.text);
        Assert.Equal(0, StarsLit());
    }

    [Fact]
    public void EliminationKnocksOutTheLastCar()
    {
        StartRace(1, 0);
        Brake(true);
        Host.Run(14.5f);
        Assert.Equal("1", GameUI.instance.eliminateTxt.text);
        Assert.Equal(4, RaceScene.instance.getRacerCount());
        Host.Run(1);
        // The player, standing at the start, is last: out, and the race is over.
        Assert.True(Player.eliminated);
        Assert.True(GameUI.levelComplete);
        Assert.Equal(3, RaceScene.instance.getRacerCount());
        Assert.Single(RaceScene.instance.getAllRankedRacers(), c => c.eliminated);
        Host.Run(3);
        Assert.Equal("4", Result.rankIdx.text);
        Assert.Equal(0, StarsLit());
    }

    [Fact]
    public void WallAndCarHitsThroughCollisions()
    {
        StartRace(0, 0);
        Drive(() => false, 4);
        GameUI.instance.btnNitro.onClick.Invoke();
        // Brake while steering: a drift, with smoke and skid marks.
        Brake(true);
        Assert.True(Drive(() => Player.state == XCarController.CarState.Drift, 1));
        Host.Step(3);
        Assert.True(Player.trans.Find("FxDriftSmoke(Clone)").gameObject.activeSelf);
        Assert.NotEmpty(GameObject.Find("Skidmarks").GetComponent<MeshFilter>().mesh.vertices);

        GameObject wall = new GameObject("Wall") { tag = "RoadSide" };
        Rigidbody rigid = Player.GetComponent<Rigidbody>();
        float speed = Player.currentSpeed;
        Vector3 point = Player.trans.position + Player.trans.right;
        Player.SendMessage("OnCollisionEnter", new Collision(wall, new[] { new ContactPoint(point, -Player.trans.right) }, Vector3.one));
        Assert.Equal(XCarController.CarState.DriftOver, Player.state);
        Assert.Equal(speed * 0.8f, rigid.velocity.magnitude, 3);
        Assert.Equal(0, Player.safeDriveTime);
        Assert.Equal(0.1f, GameUI.instance.reduceMaintainNum, 3);
        Assert.True(Player.impactSound.isPlaying);
        Assert.NotNull(GameObject.Find("FxImpact(Clone)"));
        Assert.True(Sound(XGlobal.GameSound.voice_no_good) || Sound(XGlobal.GameSound.voice_uoh) || Sound(XGlobal.GameSound.voice_oh_man));
        Player.SendMessage("OnCollisionExit", new Collision(wall, new ContactPoint[0], Vector3.zero));
        Brake(false);

        // A car ahead bumps the player back.
        XCarController rival = System.Array.Find(RaceScene.instance.getAllRankedRacers(), c => c != Player);
        rival.trans.position = Player.trans.position + Player.trans.forward * 3;
        speed = Player.currentSpeed;
        Player.SendMessage("OnCollisionEnter", new Collision(rival.gameObject, new[] { new ContactPoint(point, Player.trans.forward) }, Vector3.one));
        Assert.True(Player.currentSpeed < speed);
        Assert.Equal(RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationY, rigid.constraints);
        Assert.Equal(0.2f, GameUI.instance.reduceMaintainNum, 3);
        Player.SendMessage("OnCollisionExit", new Collision(rival.gameObject, new ContactPoint[0], Vector3.zero));
        Assert.Equal(RigidbodyConstraints.None, rigid.constraints);

        // A drift fills the spent nitro again; lifting the touch ends it.
        Assert.False(GameUI.instance.btnNitro.interactable);
        Input.acceleration = new Vector3(0.5f, 0, 0);
        Brake(true);
        for (int i = 0; i < 150 && !GameUI.instance.btnNitro.interactable; i++) Host.Step();
        Assert.True(GameUI.instance.btnNitro.interactable);
        Assert.Equal(XCarController.CarState.Drift, Player.state);
        Brake(false);
        Host.Step(2);
        Assert.Equal(XCarController.CarState.DriftOver, Player.state);

        // Stopped at a wall: the car flashes, and a second later it is back at the last node passed.
        Input.acceleration = Vector3.zero;
        Brake(true);
        Host.Run(4);
        Vector3 lastNode = XRoadSystem.instance.pathNodes[Player.curLapDetectList[Player.curLapDetectList.Count - 1]].position;
        for (int i = 0; i < 50; i++) Player.SendMessage("OnCollisionStay", new Collision(wall, new[] { new ContactPoint(point, -Player.trans.right) }, Vector3.zero));
        bool blinked = false;
        for (int i = 0; i < 15; i++, Host.Step()) blinked |= !Player.bodyRenderer.enabled;
        Assert.True(blinked);
        Assert.True(Vector3.Distance(lastNode, Player.trans.position) > 10);
        Host.Run(0.6f);
        Assert.True(Player.bodyRenderer.enabled);
        Assert.True(Vector3.Distance(lastNode, Player.trans.position) < 1);
    }

    [Fact]
    public void GuidedRaceClearsTheGuide()
    {
        StartRace(0, 0, true);
        Assert.True(GuideItem.forceGuiding);
        Assert.False(GameUI.instance.btnPause.activeSelf);
        Assert.Equal("TILT TO STEER", GameUI.instance.guideTxt.text);
        // Tilting closes the steering hint; the drift hint closes when braking with the tilt.
        Drive(() => false, 1);
        Assert.Equal(GuideItem.GuideType.Drift, GuideItem.curGuideType);
        Brake(true);
        Drive(() => false, 0.2f);
        Brake(false);
        Assert.Equal(GuideItem.GuideType.Normal, GuideItem.curGuideType);
        Assert.False(GameUI.instance.guide.activeSelf);

        Assert.True(Drive(() => GameUI.levelComplete, 60));
        Host.Run(3);
        Assert.True(Result.gameObject.activeSelf);
        Assert.False(Result.transform.Find("BtnRestart").GetComponent<Button>().interactable);
        Assert.True(LocalDB.gold + 928746 > 0);
        Assert.Equal(0, LocalDB.getSubLevelStar(0, 0));
        Assert.False(LocalDB.hasForceGuide);
        Assert.Contains("\"ForceGuide\":0", System.IO.File.ReadAllText(System.Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")));
    }

    [Fact]
    public void RestartThenBackToTheGarage()
    {
        StartRace(1, 0);
        Brake(true);
        Host.Run(19);
        RaceScene first = RaceScene.instance;
        // The first tap skips the count-up, the second restarts.
        Tap("BtnRestart");
        Tap("BtnRestart");
        Host.Step(2);
        Assert.Equal("Race01", Application.loadedLevelName);
        Assert.NotSame(first, RaceScene.instance);
        Assert.False(GameUI.levelComplete);
        Assert.True(Drive(() => GameUI.isReady, 12));
        Brake(true);
        Host.Run(19);
        Tap("BtnNext");
        Tap("BtnNext");
        Host.Step(2);
        Assert.Equal("Garage", Application.loadedLevelName);
        Assert.True(RaceScene.instance == null);
    }
}

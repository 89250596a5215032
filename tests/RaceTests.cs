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

    /// <summary>
    /// Tilts the device toward the player's target node each frame until done, for at most that long;
    /// 4 m left of the node, out of the way of the other cars, which drive through the nodes.
    /// </summary>
    static bool Drive(System.Func<bool> done, float seconds, float least = -0.5f)
    {
        XRoadSystem road = XRoadSystem.instance;
        for (int i = (int)(seconds * 30); i > 0 && !done(); i--)
        {
            if (GameUI.isReady)
            {
                Vector3 right = Vector3.Cross(Vector3.up, road.GetPathNodeDirection(Player.curTargetIdx)).normalized;
                Vector3 local = Player.trans.InverseTransformPoint(road.pathNodes[Player.curTargetIdx].position - right * 4);
                Input.acceleration = new Vector3(Mathf.Clamp(local.x / local.magnitude, least, 0.5f), 0, 0);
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
        // The brake region at the bottom of the track slows the car to its cap before it leaves;
        // out of it, the car speeds up again.
        Transform region = GameObject.Find("BrakeRegion").transform;
        float cap = region.GetComponent<XRoadBrakeRegion>().maxSpeedKPH / 3.6f;
        Assert.True(Drive(() => Vector3.Distance(region.position, Player.trans.position) < 80, 30));
        Assert.True(Player.currentSpeed > cap + 5);
        Assert.True(Drive(() => region.InverseTransformPoint(Player.trans.position).z > 79, 10));
        Assert.Equal(cap, Player.currentSpeed, 1);
        Assert.True(Drive(() => Player.currentSpeed > cap + 1, 3));
        Assert.True(Drive(() => GameUI.levelComplete, 60));

        // The place shown is the player's among three; places 1 to 3 light 3 to 1 stars.
        int place = Player.rankIdx;
        Assert.Equal(2, Player.getCurLap());
        Assert.Equal(place + "/3", GameUI.instance.rankTxt.text);
        Assert.Equal(XUtils.Tools.convertToMinuteTime((int)(Player.totalRunTime * 100)), GameUI.instance.totalTime.text);
        Host.Run(3);
        Assert.True(Result.gameObject.activeSelf);
        Assert.Equal(place.ToString(), Result.rankIdx.text);
        Assert.Equal(GameUI.instance.totalTime.text, Result.totalTime.text);
        Assert.Equal(4 - place, StarsLit());
        Assert.Equal(4 - place, LocalDB.getSubLevelStar(0, 0));
        // Places 1, 2 and 3 multiply the base 30 by 8, 4 and 2; each safe drive (10 s without a hit) adds 10.
        int safeDrives = GameUI.instance.safeDriveCount;
        int score = 30 * (16 >> place) + 10 * safeDrives;
        Assert.Equal(score.ToString(), Result.totalScore.text);
        Assert.Equal(Result.totalScore.text, Result.totalCoin.text);
        Assert.Equal(score, LocalDB.gold + 928746);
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

    /// <summary>The road side nearest the player's car.</summary>
    static Transform NearestWall()
    {
        Transform nearest = null;
        foreach (Transform w in GameObject.Find("RoadSides").transform)
        {
            if (nearest == null || (w.position - Player.trans.position).sqrMagnitude < (nearest.position - Player.trans.position).sqrMagnitude) nearest = w;
        }
        return nearest;
    }

    /// <summary>Metres from the middle of the road; its sides stand 8 m off.</summary>
    static float OffMiddle()
    {
        XRoadSystem road = XRoadSystem.instance;
        return Vector3.Distance(road.getPositionOnSpline(road.getPassedTimeOnSpline(Player.trans.position)), Player.trans.position);
    }

    [Fact]
    public void DriftWallAndCarHitsAsTheEngineFindsThem()
    {
        // The rivals are let go first and the traffic is kept off the road, so that the player has
        // the road to itself.
        StartRace(0, 0);
        XAICar[] traffic = System.Array.FindAll(UnityEngine.Object.FindObjectsOfType<XAICar>(), a => a.name.StartsWith("Traffic"));
        foreach (XAICar car in traffic) car.gameObject.SetActive(false);
        Brake(true);
        Host.Run(3);
        Brake(false);
        Drive(() => false, 4);
        GameUI.instance.btnNitro.onClick.Invoke();
        // Brake while steering: a drift, with smoke and skid marks; it fills the spent nitro again,
        // and lifting the touch ends it.
        Brake(true);
        Assert.True(Drive(() => Player.state == XCarController.CarState.Drift, 1, 0.06f));
        Host.Step(3);
        Assert.True(Player.trans.Find("FxDriftSmoke(Clone)").gameObject.activeSelf);
        Assert.NotEmpty(GameObject.Find("Skidmarks").GetComponent<MeshFilter>().mesh.vertices);
        Assert.False(GameUI.instance.btnNitro.interactable);
        Drive(() => GameUI.instance.btnNitro.interactable && Player.state == XCarController.CarState.Drift, 8, 0.06f);
        Assert.True(GameUI.instance.btnNitro.interactable);
        Assert.Equal(XCarController.CarState.Drift, Player.state);
        Brake(false);
        Host.Step(2);
        Assert.NotEqual(XCarController.CarState.Drift, Player.state);

        // A traffic car just ahead (once the voice of any earlier hit may be heard again): the player
        // runs into it, is slowed and pushed off it.
        Drive(() => !Player.collisionSoundPlaying && !Player.car.hittedCar && !Player.car.hittedRoadSide, 5);
        XAICar ahead = traffic[0];
        ahead.gameObject.SetActive(true);
        ahead.trans.position = Player.trans.position + Player.trans.forward * 5;
        ahead.trans.rotation = Player.trans.rotation;
        Rigidbody rigid = Player.GetComponent<Rigidbody>();
        float speed = 0, maintain = GameUI.instance.reduceMaintainNum;
        for (int i = 0; i < 30 && !Player.car.hittedCar; i++, Host.Step()) speed = Player.currentSpeed;
        Assert.True(Player.currentSpeed < speed - 1);
        Assert.True(Player.trans.InverseTransformPoint(ahead.trans.position).z > 2);
        Assert.True(Player.impactSound.isPlaying);
        Assert.NotNull(GameObject.Find("FxImpact(Clone)"));
        Assert.True(Sound(XGlobal.GameSound.voice_no_good) || Sound(XGlobal.GameSound.voice_uoh) || Sound(XGlobal.GameSound.voice_oh_man));
        Assert.Equal(maintain + 0.1f, GameUI.instance.reduceMaintainNum, 3);
        Assert.Equal(RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationY, rigid.constraints);
        Drive(() => !Player.car.hittedCar, 1);
        Assert.Equal(RigidbodyConstraints.None, rigid.constraints);
        ahead.gameObject.SetActive(false);

        // Steered into the outer wall: the car slows, then turns along it, and stays on the road.
        Drive(() => false, 2);
        Input.acceleration = new Vector3(-0.15f, 0, 0);
        for (int i = 0; i < 150 && !Player.car.hittedRoadSide; i++) Host.Step();
        Input.acceleration = Vector3.zero;
        Assert.True(rigid.velocity.magnitude < Player.currentSpeed * 0.81f);
        Assert.True(Player.safeDriveTime < 0.1f);
        for (int i = 0; i < 60; i++, Host.Step()) Assert.True(OffMiddle() < 8);
        float angle = Vector3.Angle(NearestWall().forward, Player.trans.forward);
        Assert.True(Mathf.Min(angle, 180 - angle) < 10);

        // Stopped against a wall: the car flashes, and a second later it is back at the last node passed.
        Brake(true);
        Host.Run(5);
        Transform wall = NearestWall();
        float side = Mathf.Sign(Vector3.Dot(Player.trans.position - wall.position, wall.right));
        Player.trans.position = wall.position + wall.right * side * 1.5f;
        Player.trans.rotation = wall.rotation;
        for (int i = 0; i < 60 && Player.bodyRenderer.enabled; i++) Host.Step();
        Assert.False(Player.bodyRenderer.enabled);
        Vector3 lastNode = XRoadSystem.instance.pathNodes[Player.curLapDetectList[Player.curLapDetectList.Count - 1]].position;
        Assert.True(Vector3.Distance(lastNode, Player.trans.position) > 1);
        Host.Run(1.1f);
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
        Drive(() => false, 0.2f, 0.2f);
        Brake(false);
        Assert.Equal(GuideItem.GuideType.Normal, GuideItem.curGuideType);
        Assert.False(GameUI.instance.guide.activeSelf);

        // No more steering: the car runs on along the outer wall to the end of the race.
        Input.acceleration = Vector3.zero;
        bool walled = false;
        for (int i = 0; i < 1800 && !GameUI.levelComplete; i++, Host.Step()) walled |= Player.car.hittedRoadSide;
        Assert.True(walled);
        Assert.True(GameUI.levelComplete);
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

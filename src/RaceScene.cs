/*
 * Builds and runs one race. Awake checks that the global game object exists and spawns the
 * player's car, the match's AI racers and the obstacle AI cars. It fills rankedCars with the
 * player first and the AI racers after, and snapshots the intro camera paths. Each Update, once
 * the race UI is ready, it advances the player's target path node and tracks wrong-way driving,
 * re-sorts every racer on every sixth frame to hand out rank numbers, and after a start delay
 * refreshes the distance to the car directly ahead of the player. rankedCars and
 * rankedCarsTargetDis stay index-aligned through sortCar, and frontCar and frontDis feed both the
 * UI and calcVsCarDis.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RaceScene : MonoBehaviour
{
    #region variable

    private const int INTERVAL_TIME = 2;
    /// <summary>
    /// Counted in calls of checkPlayerTargetNode while reverseDir is set, so it is a frame count
    /// and not seconds: at 60 frames per second, 200 calls is about 3.3 s before the car is reset.
    /// </summary>
    private const int MAX_REVERSE_TIME = 200;
    /// <summary>
    /// Because checkReverInterval is incremented before the test and reset to 0 when it passes, the
    /// angle test runs on every 11th call of checkPlayerTargetNode.
    /// </summary>
    private const int CHECK_REVERSE_INTERVAL = 10;//检测是否退出逆行的时间间隔

    /// <summary>
    /// Holds scene transforms for one intro camera flight; initPath copies their positions into
    /// path, and Awake calls it for every set of the chosen CameraPath.
    /// </summary>
    [System.Serializable]
    public class CameraPathSet
    {
        public Transform[] pathNode;

        [HideInInspector]
        public Vector3[] path;

        /// <summary>
        /// Positions are read once, at call time, so nodes moved afterwards do not change path;
        /// with pathNode null, path is left as it was.
        /// </summary>
        public void initPath()
        {
            if (pathNode != null)
            {
                path = new Vector3[pathNode.Length];
                for (int i = 0; i < pathNode.Length; i++)
                {
                    path[i] = pathNode[i].position;
                }
            }
        }
    }

    /// <summary>
    /// The three arrays are read in parallel by index: showStartCam uses lookAtType[i] for
    /// pathSet[i], so lookAtType needs at least as many entries as pathSet.
    /// </summary>
    [System.Serializable]
    public class CameraPath
    {
        public CameraPathSet[] pathSet;
        public GoLookAtType[] lookAtType;
        public Transform[] lookAtTarget;
    }

    public string bgMusicName = "BGM_Racing";
    /// <summary>
    /// Radius around the player's current target node inside which the node counts as reached;
    /// Awake squares it into sqrDetectDis, so 35 becomes 1225 and is compared against sqrMagnitude
    /// without a square root.
    /// </summary>
    public float pathNodeDetectDistance = 35f;

    /// <summary>
    /// Set in Start from the road's node count; calcFrontCarDis uses it to wrap node indexes and
    /// for its 30 percent nearness threshold.
    /// </summary>
    private int pathNodesCount;

    [HideInInspector]
    public XCarController playerCarEngine;
    private XCarController[] aiCtrlList;
    private XAICar[] aiCarList;
    private float sqrDetectDis;

    /// <summary>
    /// Player plus one slot per match racer; sortCar reorders it in place, so after checkRankIdx
    /// the car at index i holds rank i + 1.
    /// </summary>
    private XCarController[] rankedCars;
    private XCarController frontCar;
    private XRoadSystem roadSystem;
    /// <summary>
    /// Squared distance from each car to its current target node, truncated to int; sortCar fills
    /// it and swaps it in step with rankedCars so index i always belongs to rankedCars[i].
    /// </summary>
    private int[] rankedCarsTargetDis;

    /// <summary>
    /// Frame counter for Update: the rank sort runs when it exceeds 5, on every sixth ready frame.
    /// </summary>
    private int sortInterval;

    /// <summary>
    /// Obstacle cars, each listed once because addObstacleCar skips duplicates; resetAllObstacleCar
    /// walks it.
    /// </summary>
    private List<XAICar> obstacleAiCars = new List<XAICar>();
    /// <summary>
    /// Filled by eliminateCar from the back of the ranking; getRacerCount subtracts its size in
    /// elimination matches.
    /// </summary>
    private List<XCarController> eliminatedCars = new List<XCarController>();

    /// <summary>
    /// Seconds left before the front-car display starts: Update counts it down, checkRankIdx picks
    /// no new front car until it drops below 0.05, and updateFrontCarDis waits until it reaches 0.
    /// </summary>
    private float showFrontCarDelay = 5f;

    private int checkReverInterval;
    /// <summary>
    /// Update refreshes the front-car distance when this exceeds 2, on every third frame once the
    /// delay has run out.
    /// </summary>
    private int frontCarDisInterval;

    /// <summary>
    /// Wrong-way state: set when the player's heading is more than 101 degrees off the target
    /// node's direction, cleared below 99 degrees or when the car is reset after MAX_REVERSE_TIME.
    /// </summary>
    [HideInInspector]
    public bool reverseDir;
    /// <summary>
    /// Calls spent in wrong-way mode; it is zeroed on every call while reverseDir is false, so only
    /// an unbroken stretch reaches the limit.
    /// </summary>
    private int reverseTime;

    /// <summary>
    /// Latest average frame rate from checkFps; until the first window closes it stays 30, and
    /// autoSetGameQuality compares it with 25.
    /// </summary>
    private float fps = 30f;

    [HideInInspector]
    public float frontDis;

    /// <summary>
    /// Set once in Awake, which throws if it is already set.
    /// </summary>
    public static RaceScene instance;

    public bool isNight;//是否是夜晚

    public Cubemap[] cubemaps;

    public CameraPath startCamPath;

    public CameraPath startCamPath_OneVsOne;

    public Transform mapCamera;
    public Transform obstacleAiCarPoints;

    #region set players car
    /// <summary>
    /// Filled by InitTailData: slot 0 holds 0 and the next slots hold the numeric suffixes of the
    /// standard prefab's numbered tail children, in child order.
    /// </summary>
    [HideInInspector]
    int[] TailSpritIdx;
    public GameObject NosItem;
    public GameObject SpeedUpItem;
    #endregion
    #endregion

    /// <summary>
    /// The order of steps matters: the arrays are sized from the racer count before the generate
    /// calls write into aiCtrlList and aiCarList, and roadSystem must be set before
    /// generatePlayerCar reads its starting points.
    /// </summary>
    void Awake()
    {
        if (XGlobal.instance == null)
        {
            throw new InvalidProgramException("XGlobal not initialize, please start game from scene: Garage");
        }
        if (instance != null) throw new InvalidProgramException();
        instance = this;
        if (roadSystem == null)
        {
            roadSystem = XRoadSystem.instance;
        }

        GameObject.Instantiate(XGlobal.instance.gameUIPrefab);

        // One slot more than the racer list, for the player.
        rankedCars = new XCarController[XGlobal.instance.curCfgMatch.racers.Length + 1];

        rankedCarsTargetDis = new int[XGlobal.instance.curCfgMatch.racers.Length + 1];

        aiCtrlList = new XCarController[XGlobal.instance.curCfgMatch.racers.Length];

        aiCarList = new XAICar[XGlobal.instance.curCfgMatch.racers.Length];

        // The player car is placed first, so generateAiRacers can drop the player's starting point
        // from its pool.
        generatePlayerCar();
        generateAiRacers();
        generateObstacleAi();

        // The first ranking is the player, then the AI racers in config order; an AI slot stays
        // null if generateAiRacers stopped early.
        rankedCars[0] = playerCarEngine;
        for (int i = 0, ic = aiCtrlList.Length; i < ic; i++ )
        {
            rankedCars[i + 1] = aiCtrlList[i];
        }

        // The one-versus-one path is used only when it has at least one set; otherwise the default
        // start path stays.
        if (XGlobal.instance.curCfgMatch.type == XGameConfigs.MatchType.OneVsOne && startCamPath_OneVsOne != null && startCamPath_OneVsOne.pathSet != null && startCamPath_OneVsOne.pathSet.Length > 0)
        {
            startCamPath = startCamPath_OneVsOne;
        }
        // Each set snapshots its node positions; the order of the loop has no effect because the
        // sets are independent.
        for (int i = startCamPath.pathSet.Length - 1; i >= 0; i-- )
        {
            startCamPath.pathSet[i].initPath();
        }

        sqrDetectDis = pathNodeDetectDistance * pathNodeDetectDistance;
    }

    #region Unity API
    /// <summary>
    /// Runs after every Awake, so playerCarEngine and roadSystem already exist here.
    /// </summary>
    void Start()
    {
        Application.runInBackground = false;
        Time.timeScale = 1;

        AudioPlayer.Instance.updateMusicState(LocalDB.musicOn);
        AudioPlayer.Instance.updateSoundState(LocalDB.soundOn);
        AudioPlayer.Instance.setMusicVolume(LocalDB.musicVolume);
        AudioPlayer.Instance.setSoundVolume(LocalDB.soundVolume);

        // Seeds the player's target with the nearest path node; checkPlayerTargetNode can then
        // move it one step if the car is already within detect range.
        playerCarEngine.curTargetIdx = roadSystem.GetNearestPathNode(playerCarEngine.trans.position, 3);

        checkPlayerTargetNode();

        Transform nt = roadSystem.pathNodes[playerCarEngine.curTargetIdx];
        // A negative local z means the target node lies behind the car, so the target moves on to
        // the next node and the player is not aimed backwards at the start.
        if (playerCarEngine.trans.InverseTransformPoint(nt.position).z < 0)
        {
            playerCarEngine.curTargetIdx = roadSystem.GetNextIndex(playerCarEngine.curTargetIdx);
        }

        if (mapCamera != null)
        {
            mapCamera.gameObject.SetActive(true);
        }

        // The later of the two delay assignments wins, so the front-car display waits 5 seconds.
        frontCar = null;
        showFrontCarDelay = 20;
        frontCarDisInterval = 5;
        showFrontCarDelay = 5;

        // Cleared first so a value left from an earlier race does not carry over when the local
        // flag is off.
        GuideItem.forceGuiding = false;
        if (LocalDB.hasForceGuide)
        {
            GuideItem.forceGuiding = true;
            GameUI.instance.resetGuideBtn(false);
        }
        showItem();
        // Must be set before Update can reach calcFrontCarDis, which wraps indexes with it.
        pathNodesCount = roadSystem.pathNodes.Length;

        // The map camera turned on above is switched off for the intro; StartRacing turns it back
        // on when the countdown ends.
        setMapCamState(false);

        // One second after Start a message is printed; both control-mode branches print the same
        // text.
        StartCoroutine(DelayInvoke.start(() => {
            if (LocalDB.controlMode == LocalDB.ControlMode.Tilt)
            {
                print("Interstitial is not ready yet.");
            }
            else
            {
               print("Interstitial is not ready yet.");
            }
        },1.0F));

        XGlobal.instance.setUMPage(XGlobal.UM_PAGE.PlayGame);
    }
   /// <summary>
   /// The pause and level-complete checks come first, so neither fps sampling nor race logic runs
   /// while paused; fps is sampled before the ready check, so it is measured during the intro too.
   /// </summary>
   void Update()
    {
        if (GameUI.gamePause || GameUI.levelComplete)
        {
            return;
        }
        //检查fps
        if (!fpsChecked)
        {
            checkFps();
        }

        if (!GameUI.isReady)
        {
            return;
        }
        // Runs every ready frame so that reaching a node and the wrong-way timer are not skipped.
        checkPlayerTargetNode();

        sortInterval++;
        if (sortInterval > 5)
        {
            sortInterval = 0;
            checkRankIdx();
        }

        // Time.deltaTime makes the delay count in seconds, while the refresh cadence after it
        // counts frames.
        if (showFrontCarDelay > 0)
        {
            showFrontCarDelay -= Time.deltaTime;
        }
        else
        {
            frontCarDisInterval++;
            if (frontCarDisInterval > 2)
            {
                frontCarDisInterval = 0;
                if (frontCar != null)
                {
                    updateFrontCarDis();
                }
            }
        }
    }
    #endregion

    #region public
    /// <summary>
    /// Places the camera at the first point of path set 0 and aims it: TargetTransform looks at
    /// target 0, and NextPathNode looks at target 1 when it exists. A flag is shown, and 1.3 s
    /// later the start sound is scheduled half a second out and the countdown begins. When the
    /// countdown ends, the map camera, the music, every car's readyGo and the AI components come
    /// on, and one second later the detect lists are synchronised.
    /// </summary>
    public void StartRacing()
    {
        Transform camT = XCarCamera.instance.transform;
        Transform lookAtT = null;
        Vector3[] path = startCamPath.pathSet[0].path;
        if (path != null && path.Length > 0)
        {
            camT.position = path[0];
            // lookAtType[0] is read only when lookAtTarget has an entry.
            if (startCamPath.lookAtTarget.Length > 0)
            {
                if (startCamPath.lookAtType[0] == GoLookAtType.TargetTransform)
                {
                    lookAtT = startCamPath.lookAtTarget[0];
                }
                else if (startCamPath.lookAtType[0] == GoLookAtType.NextPathNode && startCamPath.lookAtTarget.Length > 1)
                {
                    lookAtT = startCamPath.lookAtTarget[1];
                }
            }
            if (lookAtT != null)
            {
                camT.LookAt(lookAtT, camT.up);
            }            
        }
        FlagMask.instance.show(1.5f, () => { });
        DelayInvoke.delayDo(()=>{
            StartCoroutine(DelayInvoke.start(() =>
            {
                AudioPlayer.Instance.playSound(XGlobal.GameSound.RaceStart.ToString());
            },0.5f));

            GameUI.instance.startCountDown(() =>
            {
                setMapCamState(true);
                AudioPlayer.Instance.playMusic(bgMusicName);
                playerCarEngine.readyGo();
                for (int i = 0; i < aiCtrlList.Length; i++)
                {
                    // Null slots, left when starting points ran out, are skipped.
                    if (aiCtrlList[i] != null)
                    {
                        aiCtrlList[i].readyGo();
                        // The AI driving components were disabled at spawn, so AI cars cannot move
                        // before the countdown finishes.
                        aiCtrlList[i].GetComponent<XAICar>().enabled = true;
                    }
                }
                StartCoroutine(DelayInvoke.start(() =>
                {
                    synchAllCarsDetectList();
                }, 1f));
            });
        },1.3f);
    }

    /// <summary>
    /// Copies the player's current-lap detected nodes into every ranked car, the player included,
    /// leaving out the last entry: with a list of [0, 1, 2], nodes 0 and 1 are added to each car.
    /// </summary>
    private void synchAllCarsDetectList()
    {
        for (int i = 0, ic = playerCarEngine.curLapDetectList.Count - 1; i < ic; i++ )
        {
            for (int ri = rankedCars.Length - 1; ri >= 0; ri-- )
            {
                rankedCars[ri].addDetectedPoint(playerCarEngine.curLapDetectList[i]);
            }
        }
    }

    /// <summary>
    /// Returns the direct children of root in their index order; an empty array when there are
    /// none.
    /// </summary>
    private Transform[] GetChildren(Transform root)
    {
        Transform[] towers = new Transform[root.childCount];
        for (int i = 0; i < root.childCount; i++)
        {
            towers[i] = root.GetChild(i);
        }
        return towers;
    }

    /// <summary>
    /// Overwrites the prefab's stats with the car data; acceleration is the reciprocal scaled by
    /// 27.78, so Acc 5 gives 5.556 and a larger Acc gives a smaller maxAcceleration.
    /// </summary>
    private void AssignCarArguments(XCarController car, XUser.CarData data)
    {
        car.carName = data.carName;
        car.carRange = data.carRange;
        car.topSpeedKPH = data.TopSpeed;
        car.maxAcceleration = 27.78f / data.Acc;
        car.maxSteerAngle = data.Handle;
        car.nitroAddMaxSpeed = data.NosSpeed;
    }

    /// <summary>
    /// Spawns the player's selected car at the match's player starting point and applies paint,
    /// wheels and tail from the saved upgrade state. It then turns off AI driving, adds XPlayerCar
    /// and applies stats last.
    /// </summary>
    private void generatePlayerCar()
    {
        int carIdx = LocalDB.curCarIdx;
        XUser.CarData carData = XUser.instance.GetCarData(carIdx);
        UnityEngine.Object carPrebfab = XGameConfigs.instance.cars[carIdx].lowpoly;
        Transform startT = roadSystem.startingPoints[XGlobal.instance.curCfgMatch.playerStartIdx];
        playerCarEngine = XUtils.Tools.Instantiate(carPrebfab, null, startT.position).GetComponent<XCarController>();
        playerCarEngine.transform.rotation = startT.rotation;

        #region player car upgrade apply
        // Paint state 10 selects the first decal texture and colour, 11 the second; any other
        // value uses the normal texture tinted with the saved car colour.
        if (LocalDB.getCarCurSTATE(carIdx, LocalDB.UpStateCar.COLOR) == 10)
        {
            playerCarEngine.bodyRenderer.material.mainTexture = XGameConfigs.instance.cars[carIdx].bodyDecalTex;
            playerCarEngine.bodyRenderer.material.color = XGameConfigs.instance.cars[carIdx].decalColor;
        }
        else if (LocalDB.getCarCurSTATE(carIdx, LocalDB.UpStateCar.COLOR) == 11)
        {
            playerCarEngine.bodyRenderer.material.mainTexture = XGameConfigs.instance.cars[carIdx].bodyDecalTex2;
            playerCarEngine.bodyRenderer.material.color = XGameConfigs.instance.cars[carIdx].decalColor2;
        }
        else
        {
            playerCarEngine.bodyRenderer.material.mainTexture = XGameConfigs.instance.cars[carIdx].bodyNormalTex;
            playerCarEngine.bodyRenderer.material.color = carData.color;
        }
        Transform wheelbackTr;
        wheelbackTr = initRaceCarWheelandTail(LocalDB.getCarCurSTATE(carIdx, LocalDB.UpStateCar.WHEEL), LocalDB.getCarCurSTATE(carIdx, LocalDB.UpStateCar.TAIL), playerCarEngine.gameObject);
        // When an upgraded wheel set was shown, the controller's four wheel references are pointed
        // at that set's named children, so the visible wheels are the ones it moves.
        if (wheelbackTr != null)
        {
            playerCarEngine.GetComponent<XCarController>().wheelFL = wheelbackTr.Find("Wheel_L");
            playerCarEngine.GetComponent<XCarController>().wheelFR = wheelbackTr.Find("Wheel_R");
            playerCarEngine.GetComponent<XCarController>().wheelRL = wheelbackTr.Find("Wheel_Back_L");
            playerCarEngine.GetComponent<XCarController>().wheelRR = wheelbackTr.Find("Wheel_Back_R");
        }

        #endregion

        playerCarEngine.enabled = true;
        // Gas is left to player input, and the XAICar component that comes with the prefab is
        // disabled.
        playerCarEngine.autoGas = false;
        playerCarEngine.nightLightOn = isNight;
        playerCarEngine.isAI = false;
        XAICar aicar = playerCarEngine.GetComponent<XAICar>();
        aicar.enabled = false;

        GameObject player = playerCarEngine.gameObject;
        player.AddComponent<XPlayerCar>();

        AssignCarArguments(playerCarEngine, carData);
    }

    /// <summary>
    /// Gives each match racer a random free starting point, taken from the road's points minus the
    /// player's, so no two cars share one. It spawns the racer's car, styles it with SetAIMod and
    /// applies its stats. Its AI stays disabled until StartRacing.
    /// </summary>
    private void generateAiRacers()
    {
        Transform startingPoint = null;

        List<int> notUsedStartingPoints = new List<int>();

        int i, il = roadSystem.startingPoints.Length;
        for (i = 0; i < il; i++)
        {
            notUsedStartingPoints.Add(i);
        }

        il = XGlobal.instance.carColors.Length;
        notUsedStartingPoints.Remove(XGlobal.instance.curCfgMatch.playerStartIdx);


        XCarController car = null;
        XGameConfigs.Racer[] uniRacers = XGlobal.instance.curCfgMatch.racers;
        XAICar aicar = null;

        int randomIndex = 0;
        for (i = 0, il = uniRacers.Length; i < il; i++)
        {
            // With more racers than free points it logs an error and stops; the remaining
            // aiCtrlList and aiCarList slots stay null.
            if (notUsedStartingPoints.Count < 1)
            {
                LogManager.LogError("AI数量多于开始点的个数");
                break;
            }
            randomIndex = UnityEngine.Random.Range(0, notUsedStartingPoints.Count);

            // With exactly one racer the last free point is taken instead of a random one: with 4
            // points and the player on 0, the pool is [1, 2, 3] and the racer gets point 3.
            if (il == 1) {
                randomIndex = notUsedStartingPoints.Count - 1;
            }

            startingPoint = roadSystem.startingPoints[notUsedStartingPoints[randomIndex]];
            // The chosen entry is removed by position so the point cannot be handed out twice.
            notUsedStartingPoints.RemoveAt(randomIndex);

            GameObject carInstance = XUtils.Tools.Instantiate(XGameConfigs.instance.cars[XGlobal.instance.getCarIdxByName(uniRacers[i].carName)].lowpoly, null, startingPoint.position);
            XUser.CarData carData = new XUser.CarData(uniRacers[i]);

            carInstance.transform.rotation = startingPoint.rotation;
            car = carInstance.GetComponent<XCarController>();

            // The racer's index decides its look: indexes 0 and 1 get decal paint, and only index
            // 0 can get new wheels or a tail.
            SetAIMod(i, car, XGlobal.instance.getCarIdxByName(uniRacers[i].carName));

            car.nightLightOn = isNight;
            car.isAI = true;
            car.autoGas = false;
            car.enabled = true;
            car.playerName = uniRacers[i].name;
            aicar = car.GetComponent<XAICar>();            
            aicar.enabled = false;

            AssignCarArguments(car, carData);

            aiCtrlList[i] = car;
            aiCarList[i] = aicar;
        }
    }

    /// <summary>
    /// Places one obstacle car per configured set on a random unused child of obstacleAiCarPoints,
    /// with a random prefab and zero rotation. Its AI is enabled at once with the set's direction.
    /// Sets beyond the number of points are skipped.
    /// </summary>
    private void generateObstacleAi()
    {
        XGameConfigs.Match curMatch = XGlobal.instance.curCfgMatch;
        int ocarCount = curMatch.obstacleAiCars.Length;
        List<int> notUsedStartingPoints = new List<int>();

        int i;
        // The pool holds child indexes in descending order; the order does not matter because
        // picks are random.
        for (i = obstacleAiCarPoints.childCount - 1; i >= 0; i--)
        {
            notUsedStartingPoints.Add(i);
        }

        int randomIndex = 0;
        XCarController car = null;
        XAICar aicar = null;

        int prefabNumber = XGamePrefabs.instance.obstacleAiCar.Length;
        XGameConfigs.ObstacleAiCarSet set = null;

        for (i = 0; i < ocarCount; i++)
        {
            if (notUsedStartingPoints.Count > 0)
            {
                set = curMatch.obstacleAiCars[i];
                // randomIndex holds the point index itself, not its position in the pool, which is
                // why it is removed by value below.
                randomIndex = notUsedStartingPoints[UnityEngine.Random.Range(0, notUsedStartingPoints.Count)];
                GameObject carInstance = XUtils.Tools.Instantiate(XGamePrefabs.instance.obstacleAiCar[UnityEngine.Random.Range(0, prefabNumber)], null, obstacleAiCarPoints.GetChild(randomIndex).position);
                carInstance.transform.eulerAngles = Vector3.zero;
                car = carInstance.GetComponent<XCarController>();
                car.nightLightOn = isNight;
                car.isAI = true;
                car.autoGas = false;
                car.enabled = true;
                aicar = car.GetComponent<XAICar>();
                aicar.enabled = true;
                aicar.clockwise = set.clockwise;
                notUsedStartingPoints.Remove(randomIndex);

                // Registered so resetAllObstacleCar can reach it later.
                addObstacleCar(aicar);
            }
        }
    }

    /// <summary>
    /// Flies the camera along intro path camIndex over 2 seconds; an index past the last set does
    /// nothing.
    /// </summary>
    public void showStartCam(int camIndex)
    {
        if (camIndex >= startCamPath.pathSet.Length)
        {
            return;
        }
        Transform camT = XCarCamera.instance.transform;
        Transform lookAtT = null;
        // Existing tweens on the camera are killed first so two path tweens never fight over its
        // position.
        Go.killAllTweensWithTarget(camT);
        // A look target is passed only for TargetTransform with a target at that index; other
        // types pass null to the tween.
        if (startCamPath.lookAtType[camIndex] == GoLookAtType.TargetTransform && camIndex < startCamPath.lookAtTarget.Length)
        {
            lookAtT = startCamPath.lookAtTarget[camIndex];
        }
        Go.to(camT, 2, new GoTweenConfig().positionPath(new GoSpline(startCamPath.pathSet[camIndex].path, false), false, startCamPath.lookAtType[camIndex], lookAtT));
    }
    #endregion
    #region check target node and rank
    /// <summary>
    /// Runs the player's node progress in two modes. In normal mode, reaching the target node
    /// within the detect radius records it and moves the target on. On every 11th call, a heading
    /// more than 101 degrees off the target's direction enters wrong-way mode. In wrong-way mode
    /// the nearest node is tracked instead, and the car is reset after MAX_REVERSE_TIME calls.
    /// </summary>
    private void checkPlayerTargetNode()
    {
        checkReverInterval++;
        Transform curTarget = roadSystem.pathNodes[playerCarEngine.curTargetIdx];
        if (reverseDir)
        {
            int nt = -1;
            // The nearest-node search is given 20f while the car is floating and 3f otherwise; a
            // result below 0 is treated as no node found.
            if (playerCarEngine.floating)
            {
                nt = roadSystem.GetNearestPathNode(playerCarEngine.trans.position, 20f);
            }
            else
            {
                nt = roadSystem.GetNearestPathNode(playerCarEngine.trans.position,3f);
            }
            reverseTime ++;
            // On timeout the car is reset, wrong-way mode and its warning sound end, and the
            // nearest node is recorded so progress resumes from there.
            if (reverseTime > MAX_REVERSE_TIME)
            {
                playerCarEngine.resetCar();
                reverseDir = false;
                GameUI.instance.updateReverseState(false);
                if (nt >= 0)
                {
                    playerCarEngine.addDetectedPoint(nt);
                }
                AudioPlayer.Instance.stopSound(XGlobal.GameSound.sfx_countdown_warning_loop.ToString());
                return;
            }
            if (nt >= 0)
            {
                Vector3 v = playerCarEngine.trans.InverseTransformPoint(roadSystem.pathNodes[nt].position);
                // A nearest node behind the car is taken off the detected list and becomes the
                // target, so driving backwards undoes progress instead of keeping it.
                if (v.z < 0)
                {
                    playerCarEngine.removeDetectedPoint(nt);
                    playerCarEngine.curTargetIdx = nt;
                }
                if (checkReverInterval > CHECK_REVERSE_INTERVAL)
                {
                    checkReverInterval = 0;
                    // The 99 degree threshold for leaving wrong-way mode and the 101 degree
                    // threshold for entering it leave a gap between them, so the state does not
                    // flicker near 100 degrees.
                    if (Vector3.Angle(playerCarEngine.trans.forward, roadSystem.GetPathNodeDirection(nt)) < 99)
                    {
                        reverseDir = false;
                        GameUI.instance.updateReverseState(false);
                        playerCarEngine.addDetectedPoint(nt);
                        AudioPlayer.Instance.stopSound(XGlobal.GameSound.sfx_countdown_warning_loop.ToString());
                    }
                }
            }
        }
        else
        {
            reverseTime = 0;
            // Squared distances are compared, so no square root is needed each frame.
            if ((curTarget.position - playerCarEngine.trans.position).sqrMagnitude < sqrDetectDis)
            {
                // The node is recorded before the target advances, so the detected list gains
                // exactly the node that was reached.
                playerCarEngine.addDetectedPoint(playerCarEngine.curTargetIdx);
                playerCarEngine.curTargetIdx = roadSystem.GetNextIndex(playerCarEngine.curTargetIdx);
                curTarget = roadSystem.pathNodes[playerCarEngine.curTargetIdx];
            }

            if (checkReverInterval > CHECK_REVERSE_INTERVAL)
            {
                checkReverInterval = 0;
                
                if (Vector3.Angle(playerCarEngine.trans.forward, roadSystem.GetPathNodeDirection(playerCarEngine.curTargetIdx)) > 101)
                {
                    reverseDir = true;
                    GameUI.instance.updateReverseState(true);
                }
            }
        }
    }

    public int getPlayerRankIdx()
    {
        return playerCarEngine.rankIdx;
    }

    /// <summary>
    /// Sorts every racer, then writes rank i + 1 to the car at index i. If the player ranks r above
    /// 1, the car ahead is at index r - 2: rank 3 gives rankedCars[1]. The UI is told only when
    /// that car changes and the start delay has run out. At rank 1 an existing front car is
    /// cleared.
    /// </summary>
    private void checkRankIdx()
    {
        sortCar(rankedCars);
        for (int i = rankedCars.Length - 1; i >= 0; i--)
        {
            rankedCars[i].updateRankIdx(i + 1);
        }
        if (playerCarEngine.rankIdx > 1)
        {
            if ((showFrontCarDelay < 0.05f) && frontCar != rankedCars[playerCarEngine.rankIdx - 1 - 1])
            {
                frontCar = rankedCars[playerCarEngine.rankIdx - 1 - 1];

                GameUI.instance.resetFrontCar(true, frontCar.playerName, frontCar.trans.position, (int)calcFrontCarDis());
            }
        }
        else
        {
            if (frontCar != null)
            {
                frontCar = null;
                GameUI.instance.resetFrontCar(false, null, Vector3.zero, 0);
            }
        }
    }

    /// <summary>
    /// Exchange sort in place, O(n squared): each position is compared with every later one and the
    /// two are swapped when the later car should rank ahead. The tests in order are: an eliminated
    /// car falls behind one that is not, then the higher lap wins, then more total detected nodes,
    /// then more current-lap detected nodes. With the same target node, the nearer car wins. With
    /// different target nodes, a lower index wins on anticlockwise roads and a higher index wins
    /// otherwise.
    /// </summary>
    private void sortCar(XCarController[] carList)
    {
        XCarController car = null;
        int i, il;
        for (i = 0, il = carList.Length; i < il; i++)
        {
            car = carList[i];
            // Distances are computed once before sorting and then swapped with the cars, so later
            // comparisons still read each car's own value.
            rankedCarsTargetDis[i] = (int)Vector3.SqrMagnitude(car.trans.position - roadSystem.pathNodes[car.curTargetIdx].position);
        }

        int j = 0;
        int jl = 0;
        XCarController car2 = null;
        bool change = false;

        int ht = 0;
        int lt = 0;
        int h2 = 0;
        int l2 = 0;
        int a1 = 0;
        int a2 = 0;

        for (int index = 0, l3 = carList.Length; index < l3; index++)
        {
            j = index + 1;
            jl = carList.Length;
            
            for (; j < jl; j++)
            {
                change = false;
                car = carList[index];
                car2 = carList[j];

                if (car.eliminated && !car2.eliminated) {
                    change = true;
                }
                else if(!car2.eliminated || car.eliminated)
                {
                    ht = car.getCurLap();
                    lt = car2.getCurLap();

                    if (ht < lt)
                    {
                        change = true;
                    }
                    else if (ht == lt)
                    {
                        h2 = car.totalLapDetectList.Count;
                        l2 = car2.totalLapDetectList.Count;

                        if (h2 < l2)
                        {
                            change = true;
                        }
                        else if (h2 == l2)
                        {
                            a1 = car.curLapDetectList.Count;
                            a2 = car2.curLapDetectList.Count;

                            if (a1 < a2)
                            {
                                change = true;
                            }
                            else if (a1 == a2)
                            {
                                if (car.curTargetIdx == car2.curTargetIdx)
                                {
                                    if (rankedCarsTargetDis[index] > rankedCarsTargetDis[j])
                                    {
                                        change = true;
                                    }
                                }
                                else
                                {
                                    // Example: with equal laps and counts on a clockwise road, a
                                    // car targeting node 7 is swapped behind one targeting node 9.
                                    if (roadSystem.antiClockwise)
                                    {
                                        if (car.curTargetIdx > car2.curTargetIdx)
                                        {
                                            change = true;
                                        }
                                    }
                                    else
                                    {
                                        if (car.curTargetIdx < car2.curTargetIdx)
                                        {
                                            change = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                
                
                // a2 doubles as the swap temporary; it is reassigned before it is read again as a
                // count.
                if (change)
                {
                    carList[index] = car2;
                    carList[j] = car;
                    a2 = rankedCarsTargetDis[index];
                    rankedCarsTargetDis[index] = rankedCarsTargetDis[j];
                    rankedCarsTargetDis[j] = a2;
                }
            }
        }
    }

    /// <summary>
    /// Counts the player plus every AI slot; only elimination matches subtract the eliminated cars.
    /// </summary>
    public int getRacerCount()
    {
        int racerCount = aiCarList.Length + 1;
        if (XGlobal.instance.curCfgMatch.type == XGameConfigs.MatchType.Elimination)
        {
            racerCount -= eliminatedCars.Count;
        }
        return racerCount;
    }

    /// <summary>
    /// Returns the live array, so callers see later re-sorts.
    /// </summary>
    public XCarController[] getAllRankedRacers()
    {
        return rankedCars;
    }

    public void setMapCamState(bool state)
    {
        if (mapCamera != null)
        {
            mapCamera.gameObject.SetActive(state);
        }
    }


    /// <summary>
    /// Expects frontCar to be set, which Update checks before calling.
    /// </summary>
    public void updateFrontCarDis()
    {

        GameUI.instance.updateFrontCarTip(frontCar.trans.position, (int)calcFrontCarDis());
    }

    /// <summary>
    /// d1 and d2 are the last nodes the player and the front car detected, taken from the current
    /// lap, else from the last total entry, else left at the start value. Three cases follow. When
    /// the front car leads by a lap and the player has more than two extra current-lap nodes, the
    /// segments between them are summed, adjusted by each car's offset from its node, and negated.
    /// When the nodes are within 30 percent of the node count, the straight-line gap is used.
    /// Otherwise the segments are summed against the direction of travel and the absolute value is
    /// kept.
    /// </summary>
    private float calcFrontCarDis()
    {
        float dis = 0;
        // Lap lead of the front car; it scales the spline length added at the end.
        int p1v1 = frontCar.getCurLap() - playerCarEngine.getCurLap();
        int p1v2 = playerCarEngine.curLapDetectList.Count;
        int p2v1 = frontCar.curLapDetectList.Count;
        if (roadSystem.antiClockwise)
        {
            int d1 = p1v2;
            if (d1 > 0)
            {
                d1 = playerCarEngine.curLapDetectList[d1 - 1];
            }
            else if (playerCarEngine.totalLapDetectList.Count > 0)
            {
                d1 = playerCarEngine.totalLapDetectList[playerCarEngine.totalLapDetectList.Count - 1];
            }
            int d2 = p2v1;
            if (d2 > 0)
            {
                d2 = frontCar.curLapDetectList[d2 - 1];
            }
            else if (frontCar.totalLapDetectList.Count > 0)
            {
                d2 = frontCar.totalLapDetectList[frontCar.totalLapDetectList.Count - 1];
            }
            if (p1v1 > 0 && p1v2 > p2v1 + 2)
            {
                if (d1 != d2)
                {
                    // The laps the car ahead leads by are added at the end, so the walk stops at
                    // d2 even when it meets d2 at the wrap.
                    int lapCount = 0;
                    for (int n1 = d1; n1 != d2; n1 ++)
                    {
                        if (n1 >= pathNodesCount)
                        {
                            n1 = 0;
                            if (n1 == d2)
                            {
                                lapCount = lapCount - 1;
                                if (lapCount < 0)
                                {
                                    break;
                                }
                            }
                        }

                        if ((n1 + 1) >= pathNodesCount)
                        {
                            dis += Vector3.Magnitude(roadSystem.pathNodes[n1].position - roadSystem.pathNodes[0].position);
                        }
                        else
                        {
                            dis += Vector3.Magnitude(roadSystem.pathNodes[n1].position - roadSystem.pathNodes[n1 + 1].position);
                        }
                    }
                }

                dis += Vector3.Magnitude(playerCarEngine.trans.position - roadSystem.pathNodes[d1].position);
                dis -= Vector3.Magnitude(frontCar.trans.position - roadSystem.pathNodes[d2].position);
                dis = -dis;
            }
            else if (Mathf.Abs(d2 - d1) < pathNodesCount * 0.3f)
            {                
                dis = Vector3.Magnitude(playerCarEngine.trans.position - frontCar.trans.position);
            }
            else
            {
                // Walks node indexes downward from d1 to d2, wrapping from -1 to the last node; a
                // wrap that lands on d2 ends the walk before adding a segment.
                for (int n2 = d1; n2 != d2; n2--)
                {
                    if (n2 < 0)
                    {
                        n2 = pathNodesCount - 1;
                        if (n2 == d2)
                        {
                            break;
                        }
                    }

                    if ((n2 - 1) < 0)
                    {
                        dis += Vector3.Magnitude(roadSystem.pathNodes[n2].position - roadSystem.pathNodes[pathNodesCount - 1].position);
                    }
                    else
                    {
                        dis += Vector3.Magnitude(roadSystem.pathNodes[n2].position - roadSystem.pathNodes[n2 - 1].position);
                    }
                }
                // The player's offset from d1 is taken off and the front car's offset from d2 is
                // added, turning the node-to-node length into a car-to-car length.
                dis -= Vector3.Magnitude(playerCarEngine.trans.position - roadSystem.pathNodes[d1].position);
                dis += Vector3.Magnitude(frontCar.trans.position - roadSystem.pathNodes[d2].position);
                if (dis < 0)
                {
                    dis = -dis;
                }
            }
        }
        else
        {
            // Mirror of the anticlockwise branch: here the lapped case walks indexes downward and
            // the far case walks upward; with no detected node, d1 and d2 stay 0.
            int d1 = 0;
            if (p1v2 > 0)
            {
                d1 = playerCarEngine.curLapDetectList[p1v2 - 1];
            }
            else if (playerCarEngine.totalLapDetectList.Count > 0)
            {
                d1 = playerCarEngine.totalLapDetectList[playerCarEngine.totalLapDetectList.Count - 1];
            }
            int d2 = 0;
            if (p2v1 > 0)
            {
                d2 = frontCar.curLapDetectList[p2v1 - 1];
            }
            else if (frontCar.totalLapDetectList.Count > 0)
            {
                d2 = frontCar.totalLapDetectList[frontCar.totalLapDetectList.Count - 1];
            }
            if (p1v1 > 0 && p1v2 > p2v1 + 2)
            {
                if (d1 != d2)
                {
                    int lapCount = 0;
                    // Same wrap guard as above, going down: the first wrap that lands on d2 ends
                    // the walk.
                    for (int n1 = d1; n1 != d2; n1--)
                    {
                        if (n1 < 0)
                        {
                            n1 = pathNodesCount - 1;
                            if (n1 == d2)
                            {
                                lapCount = lapCount - 1;
                                if (lapCount < 0)
                                {
                                    break;
                                }
                            }
                        }

                        if ((n1 - 1) < 0)
                        {
                            dis += Vector3.Magnitude(roadSystem.pathNodes[n1].position - roadSystem.pathNodes[pathNodesCount - 1].position);
                        }
                        else
                        {
                            dis += Vector3.Magnitude(roadSystem.pathNodes[n1].position - roadSystem.pathNodes[n1 - 1].position);
                        }
                    }
                }
                dis += Vector3.Magnitude(playerCarEngine.trans.position - roadSystem.pathNodes[d1].position);
                dis -= Vector3.Magnitude(frontCar.trans.position - roadSystem.pathNodes[d2].position);
                dis = -dis;
            }
            else if (Mathf.Abs(d2 - d1) < pathNodesCount * 0.3f)
            {
                dis = Vector3.Magnitude(playerCarEngine.trans.position - frontCar.trans.position);
            }
            else
            {
                // Walks upward from d1 to d2, wrapping past the last node to 0, and stops if the
                // wrap lands on d2.
                for (int n2 = d1; n2 != d2; n2++)
                {
                    if (n2 >= pathNodesCount)
                    {
                        n2 = 0;
                        if (n2 == d2)
                        {
                            break;
                        }
                    }

                    if ((n2 + 1) >= pathNodesCount)
                    {
                        dis += Vector3.Magnitude(roadSystem.pathNodes[n2].position - roadSystem.pathNodes[0].position);
                    }
                    else
                    {
                        dis += Vector3.Magnitude(roadSystem.pathNodes[n2].position - roadSystem.pathNodes[n2 + 1].position);
                    }
                }
                dis -= Vector3.Magnitude(playerCarEngine.trans.position - roadSystem.pathNodes[d1].position);
                dis += Vector3.Magnitude(frontCar.trans.position - roadSystem.pathNodes[d2].position);
                if (dis < 0)
                {
                    dis = -dis;
                }
            }
        }
        // Each full lap of lead adds one spline length: a lead of 1 lap with 120 units along the
        // path on a 2000-unit spline gives 2120.
        frontDis = dis + p1v1 * roadSystem.getSplineLength();
        return frontDis;
    }
    #endregion

    /// <summary>
    /// Skips a car that is already listed, so each obstacle is reset once.
    /// </summary>
    private void addObstacleCar(XAICar car)
    {
        if (!obstacleAiCars.Contains(car))
        {
            obstacleAiCars.Add(car);
        }
    }

    /// <summary>
    /// Calls resetObstacleCar(true) on every registered obstacle car.
    /// </summary>
    public void resetAllObstacleCar()
    {
        for (int i = obstacleAiCars.Count - 1; i >= 0; i--)
        {
            obstacleAiCars[i].resetObstacleCar(true);
        }
    }

    #region elimination match
    /// <summary>
    /// While more than one car is still in, marks the lowest-ranked car not yet eliminated. When
    /// that leaves one car, the leader at index 0 is eliminated too, half a second later, and the
    /// game ends. With 4 cars the third call ends it. With one car or fewer left, nothing happens.
    /// </summary>
    public void eliminateCar()
    {
        if (rankedCars.Length - eliminatedCars.Count > 1)
        {
            XCarController tc = null;
            // Scanning from the back of the ranking finds the last-placed remaining car first.
            for (int i = rankedCars.Length - 1; i >= 0; i--)
            {
                if (!eliminatedCars.Contains(rankedCars[i]))
                {
                    tc = rankedCars[i];
                    eliminatedCars.Add(tc);
                    break;
                }
            }
            if (tc != null)
            {
                tc.elimination();
            }
            if (eliminatedCars.Count + 1 == rankedCars.Length)
            {
                StartCoroutine(DelayInvoke.start(() =>
                {
                    rankedCars[0].elimination();
                    GameUI.instance.gameOver();
                }, 0.5f));
            }
        }
    }
    #endregion

    /// <summary>
    /// Signed gap from back to front along the road, computed like calcFrontCarDis but for any two
    /// cars. While the player has a front car, it returns the negated front distance instead. Here
    /// the lapped case needs only more current-lap nodes, not two extra, and equal nodes count as a
    /// full spline length. The near test uses the signed index difference. The far case adds only
    /// the front car's offset.
    /// </summary>
    private float calcVsCarDis(XCarController front, XCarController back)
    {
        if (frontCar != null)
        {
            return -frontDis;
        }
        float dis = 0;
        int p1v1 = front.getCurLap() - back.getCurLap();
        int p1v2 = back.curLapDetectList.Count;
        int p2v1 = front.curLapDetectList.Count;
        int pathNodeCount = roadSystem.pathNodes.Length;
        if (roadSystem.antiClockwise)
        {
            int d1 = p1v2;
            if (d1 > 0)
            {
                d1 = back.curLapDetectList[d1 - 1];
            }
            else if (back.totalLapDetectList.Count > 0)
            {
                d1 = back.totalLapDetectList[back.totalLapDetectList.Count - 1];
            }
            int d2 = p2v1;
            if (d2 > 0)
            {
                d2 = front.curLapDetectList[d2 - 1];
            }
            else if (front.totalLapDetectList.Count > 0)
            {
                d2 = front.totalLapDetectList[front.totalLapDetectList.Count - 1];
            }
            if (p1v1 > 0 && p1v2 > p2v1)
            {
                // Equal last nodes while a lap apart count as exactly one spline length before the
                // offsets.
                if (d1 == d2)
                {
                    dis = roadSystem.getSplineLength();
                }
                else if(d1 < d2)
                {
                    for (int n1 = d1; n1 != d2; n1++)
                    {
                        if (n1 >= pathNodeCount)
                        {
                            n1 = 0;
                        }
                        if ((n1 + 1) >= pathNodeCount)
                        {
                            dis += Vector3.Magnitude(roadSystem.pathNodes[n1].position - roadSystem.pathNodes[0].position);
                        }
                        else
                        {
                            dis += Vector3.Magnitude(roadSystem.pathNodes[n1].position - roadSystem.pathNodes[n1 + 1].position);
                        }
                    }
                }
                
                dis += Vector3.Magnitude(back.trans.position - roadSystem.pathNodes[d1].position);
                dis -= Vector3.Magnitude(front.trans.position - roadSystem.pathNodes[d2].position);
                dis = -dis;
            }
            else if(d1 - d2 < pathNodeCount * 0.3f)
            {                
                dis = Vector3.Magnitude(back.trans.position - front.trans.position);
            }
            else if (d1 > d2)
            {
                // Walks downward from d1 to d2 with wraparound; this branch is reached only when
                // d1 exceeds d2 by at least 30 percent of the nodes.
                for (int n2 = d1; n2 != d2; n2--)
                {
                    if (n2 < 0)
                    {
                        n2 = pathNodeCount - 1;
                    }
                    if ((n2 - 1) < 0)
                    {
                        dis += Vector3.Magnitude(roadSystem.pathNodes[n2].position - roadSystem.pathNodes[pathNodeCount - 1].position);
                    }
                    else
                    {
                        dis += Vector3.Magnitude(roadSystem.pathNodes[n2].position - roadSystem.pathNodes[n2 - 1].position);
                    }
                }
                dis += Vector3.Magnitude(front.trans.position - roadSystem.pathNodes[d2].position);
            }
        }
        else
        {
            int d1 = p1v2;
            if (d1 > 0)
            {
                d1 = back.curLapDetectList[d1 - 1];
            }
            else if (back.totalLapDetectList.Count > 0)
            {
                d1 = back.totalLapDetectList[back.totalLapDetectList.Count - 1];
            }
            int d2 = p2v1;
            if (d2 > 0)
            {
                d2 = front.curLapDetectList[d2 - 1];
            }
            else if (front.totalLapDetectList.Count > 0)
            {
                d2 = front.totalLapDetectList[front.totalLapDetectList.Count - 1];
            }
            // Clockwise mirror: the lapped walk goes downward and the far walk upward, with d2 -
            // d1 as the signed nearness test.
            if (p1v1 > 0 && p1v2 > p2v1)
            {
                if (d1 == d2)
                {
                    dis = roadSystem.getSplineLength();
                }
                else if(d1 > d2)
                {
                    for (int n1 = d1; n1 != d2; n1--)
                    {
                        if (n1 < 0)
                        {
                            n1 = pathNodeCount - 1;
                        }
                        if ((n1 - 1) < 0)
                        {
                            dis += Vector3.Magnitude(roadSystem.pathNodes[n1].position - roadSystem.pathNodes[pathNodeCount - 1].position);
                        }
                        else
                        {
                            dis += Vector3.Magnitude(roadSystem.pathNodes[n1].position - roadSystem.pathNodes[n1 - 1].position);
                        }
                    }
                }
                dis += Vector3.Magnitude(back.trans.position - roadSystem.pathNodes[d1].position);
                dis -= Vector3.Magnitude(front.trans.position - roadSystem.pathNodes[d2].position);
                dis = -dis;
            }
            else if(d2 - d1 < pathNodeCount * 0.3f)
            {
                dis = Vector3.Magnitude(back.trans.position - front.trans.position);
            }
            else if (d1 < d2)
            {
                for (int n2 = d1; n2 != d2; n2++)
                {
                    if (n2 >= pathNodeCount)
                    {
                        n2 = 0;
                    }
                    if ((n2 + 1) >= pathNodeCount)
                    {
                        dis += Vector3.Magnitude(roadSystem.pathNodes[n2].position - roadSystem.pathNodes[0].position);
                    }
                    else
                    {
                        dis += Vector3.Magnitude(roadSystem.pathNodes[n2].position - roadSystem.pathNodes[n2 + 1].position);
                    }
                }
                dis += Vector3.Magnitude(front.trans.position - roadSystem.pathNodes[d2].position);
            }
        }
        // Example: a front car one lap ahead on a 2000-unit spline with a path gap of 50 returns
        // 2050.
        return dis + p1v1 * roadSystem.getSplineLength();
    }


    #region Auto Set Game Quality
    //游戏帧率
    private float accum = 0.0f;
    private int frames = 0;
    private float fpsCheckTime = 0;
    /// <summary>
    /// Static, so once a quality check has run it stays done for every later race scene in the same
    /// run.
    /// </summary>
    private static bool fpsChecked = false;
    /// <summary>
    /// Adds one sample of timeScale over deltaTime per frame and closes a window whenever
    /// fpsCheckTime goes below 0, storing the average and starting a new 0.5 s window. Frames of
    /// 0.02 s give samples of 50, so the average is 50. Since fpsCheckTime starts at 0, the first
    /// frame closes a one-sample window at once.
    /// </summary>
    private void checkFps()
    {
        fpsCheckTime -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
        if (fpsCheckTime < 0)
        {
            fps = accum / frames;
            fpsCheckTime = 0.5f;
            accum = 0;
            frames = 0;
        }
    }

    /// <summary>
    /// Sets the first sampling window to checkFpsTime - 0.5 seconds, then reads fps after
    /// checkFpsTime seconds. fps then holds the average of the latest closed window; with 3 s, the
    /// first window ends at about 2.5 s. Below 25 it turns off blur and high quality, halves the
    /// resolution, sets anti-aliasing to 4 and caps the frame rate at 30. It does nothing once a
    /// check has run, and skips the check if the scene instance is gone when the delay fires.
    /// </summary>
    public void autoSetGameQuality(float checkFpsTime)
    {
        if (fpsChecked)
        {
            return;
        }
        fpsCheckTime = checkFpsTime - 0.5f;
        DelayInvoke.delayDo(()=>{
            if (RaceScene.instance != null)
            {
                fpsChecked = true;
                LogManager.LogInfo("checked fps: " + fps);
                if (fps < 25)
                {
                    LocalDB.updateBlurState(false);
                    LocalDB.updateHighQuality(false);
                    Screen.SetResolution((int)(XGlobal.screenW * 0.5f), (int)(XGlobal.screenH * 0.5f), true);
                    QualitySettings.antiAliasing = 4;
                    Application.targetFrameRate = 30;
                }
            }
        },checkFpsTime);
    }
    #endregion




    #region Init RaceCar Wheel and Tails
     
    /// <summary>
    /// For an index above 0, hides the default child "Wheels/Wheel" and shows the numbered one, so
    /// index 3 shows "Wheels/Wheel3"; tails work the same way under "Tails". Only the wheel set is
    /// returned, and it is null when the wheel index is 0 or the car has no default wheel child.
    /// </summary>
    private Transform initRaceCarWheelandTail(int index_wheel,int index_tail,GameObject Car)
    {
        Transform wheels = null;
         
        string str = string.Empty;
        Transform chassis = Car.transform;
        if (index_wheel > 0)
        {

        str = "Wheels/Wheel";
        if (chassis.Find(str) != null)
        {
            chassis.Find(str).gameObject.SetActive(false);

            str = "Wheels/Wheel" + index_wheel.ToString();
            wheels = chassis.Find(str).transform;
            wheels.gameObject.SetActive(true);
        }
        }
        if (index_tail > 0)
        {
        str = "Tails/Tail";
        if (chassis.Find(str) != null)
        {
            chassis.Find(str).gameObject.SetActive(false);

            str = "Tails/Tail" + index_tail.ToString();
            chassis.Find(str).gameObject.SetActive(true);
        }
        }
        return wheels;
    }
         
    #endregion

    #region  Init AI Car Color type and wheel and tail...

    /// <summary>
    /// Styles one AI car. Racers 0 and 1 get one of the two decal paints at 50 percent each. The
    /// others get colour 0 to 8 from the global colour list, since the integer Range excludes its
    /// upper bound. Only racer 0 then gets either a numbered wheel set or a numbered tail.
    /// </summary>
    private void SetAIMod(int index, XCarController xc,int curCarIdx)
    {
        int value = 0;
        int min_wheel = 0;
         
        int min_tail = 0;
        if (index <= 1)
        {
            if (UnityEngine.Random.Range(0, 100) < 50)
            {
                value = 10;
            }
            else
            {
                value = 11;
            }
        }
        else
        {
            value = UnityEngine.Random.Range(0, 9);
        }
        if (value < 10)
        {
            xc.bodyRenderer.material.color = XGlobal.instance.carColors[value];
        }
        else if (value == 10)
        {
            xc.bodyRenderer.material.mainTexture = XGameConfigs.instance.cars[curCarIdx].bodyDecalTex;
            xc.bodyRenderer.material.color = XGameConfigs.instance.cars[curCarIdx].decalColor;
        }
        else
        {
             
             xc.bodyRenderer.material.mainTexture = XGameConfigs.instance.cars[curCarIdx].bodyDecalTex2;
             xc.bodyRenderer.material.color = XGameConfigs.instance.cars[curCarIdx].decalColor2;
        }
        if (index == 0)
        {

            // Range(0, 9) > 5 is true for 6, 7 and 8, so new wheels come up 3 times in 9 and wheel
            // sets 1 to 8 are possible; the other 6 in 9 go to the tail branch.
            if (UnityEngine.Random.Range(0, 9) > 5)
            {
                min_wheel = UnityEngine.Random.Range(1, 9);
                SetWheelbyIndexInAI(min_wheel, xc.gameObject);
                // As for the player's car, the controller turns the wheels of the set shown.
                Transform wheelSet = xc.transform.Find("Wheels/Wheel" + min_wheel);
                if (wheelSet != null)
                {
                    xc.wheelFL = wheelSet.Find("Wheel_L");
                    xc.wheelFR = wheelSet.Find("Wheel_R");
                    xc.wheelRL = wheelSet.Find("Wheel_Back_L");
                    xc.wheelRR = wheelSet.Find("Wheel_Back_R");
                }
            }
            else
            {
                // The tail table is rebuilt from this car's standard prefab before a random slot
                // from 1 to its last entry is mapped to a tail suffix.
                InitTailData(curCarIdx);
                //只有索引为0的电脑车改变尾部
                min_tail = TailIndexBybtn(UnityEngine.Random.Range(1, TailSpritIdx.Length));
                SetTailbyIndexInAI(min_tail, xc.gameObject);
            }
        }
        
    }
     
    /// <summary>
    /// Index 0 keeps the default wheels; otherwise the default set is hidden and the numbered set
    /// is shown when the car has it.
    /// </summary>
    public void SetWheelbyIndexInAI(int index,GameObject Car)
    {
        if (index == 0)
        {
            return;
        }
        string str = string.Empty;
        Transform chassis = Car.transform;
        str = "Wheels/Wheel";
        chassis.Find(str).gameObject.SetActive(false);
        str = "Wheels/Wheel" + index.ToString();
        if (chassis.Find(str) != null)
        {
            
            chassis.Find(str).gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Index 0 keeps the default tail; otherwise the default tail is hidden and the numbered tail
    /// is shown when the car has it.
    /// </summary>
    public void SetTailbyIndexInAI(int index, GameObject Car)
    {
        if (index == 0)
        {
            return;
        }
        string str = string.Empty;
        Transform chassis = Car.transform;
        str = "Tails/Tail";
        chassis.Find(str).gameObject.SetActive(false);
        str = "Tails/Tail" + index.ToString();
        if(chassis.Find(str) != null)
        chassis.Find(str).gameObject.SetActive(true);
    }
     
    /// <summary>
    /// Maps slot numbers to tail suffixes from the standard prefab's "Tails" children: children
    /// Tail, Tail2 and Tail5 give [0, 2, 5]. The array has one slot per child, slot 0 is 0, and
    /// each other child's name after removing "Tail" is parsed as an int, so a name without a
    /// number makes int.Parse throw.
    /// </summary>
    private void InitTailData(int curCarIdx)
    {
        GameObject testt = XGameConfigs.instance.cars[curCarIdx].standard as GameObject;
        int wheel_num = testt.transform.Find("Tails").childCount;
        TailSpritIdx = null;
        TailSpritIdx = new int[wheel_num];
        TailSpritIdx[0] = 0;
        int i = 1;
        foreach (Transform tail in testt.transform.Find("Tails"))
        {
            if (tail.name != "Tail")
            {
                TailSpritIdx[i] = int.Parse(tail.name.Replace("Tail", string.Empty));
                i++;
            }
        }
    }
    /// <summary>
    /// Returns the tail suffix stored for a slot of the table built by InitTailData.
    /// </summary>
    private int TailIndexBybtn(int btnvalue)
    {
        return TailSpritIdx[btnvalue];
    }
    #endregion
    #region NosItem

    /// <summary>
    /// Both item objects must be assigned, or nothing changes. Time-trial matches show the speed-up
    /// item and every other match type shows the NOS item, so exactly one of the two is active.
    /// </summary>
    private void showItem()
    {
        if (NosItem == null || SpeedUpItem == null)
        {
            return;
        }
        if (XGlobal.instance.curCfgMatch.type == XGameConfigs.MatchType.TimeTrail)
        {
            SpeedUpItem.SetActive(true);
            NosItem.SetActive(false);
        }
        else
        {
            NosItem.SetActive(true);
            SpeedUpItem.SetActive(false);
        }
    }
    #endregion
}

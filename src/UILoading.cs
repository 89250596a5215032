/*
 * Shows a loading screen that survives scene changes while a scene loads asynchronously, then
 * hands control to the race or back to the garage. The static LoadGameLevel and LoadGarageLevel
 * calls clear objects, choose a panel, set the shared gotoGame flag and call init before
 * CoLoadLevel stores the AsyncOperation. FixedUpdate polls that operation and runs the completion
 * path once. For a race it plays a sound, updates the panel and taps automatically after half a
 * second so that OnTap starts racing. For the garage it runs the stored callback and hides itself.
 * Awake must have run before either load call, because both need the static instance.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class UILoading : MonoBehaviour
{
    public Transform normalPanel;
    public Transform eventPanel;

    public Text tipsTxt;
    public GameObject loadOkTip;
    public GameObject loadCircleTip;

    public AudioClip loadCompleteClip;

    public Text levelTxt;
    public Text sceneTxt;
    public Transform[] playerList;
    public Transform[] eventPlayerList;

    /// <summary>
    /// Single live instance; Awake destroys any older copy's game object, so the most recently
    /// awakened copy wins.
    /// </summary>
    static UILoading instance;

    bool loadingComplete;
    AsyncOperation loadingOperation;
    /// <summary>
    /// Static and read by init, so each load entry point sets it before calling init to choose
    /// between the race view and the garage view.
    /// </summary>
    static bool gotoGame = true;

    System.Action completeAction;

    /// <summary>
    /// Set when racing starts so the automatic tap and a player tap cannot both start the race.
    /// </summary>
    bool taped;

    void Awake()
    {
        if (instance != null) Destroy(instance.gameObject);
        instance = this;

        // Without this the screen would be destroyed with the old scene halfway through the async
        // load it is tracking.
        DontDestroyOnLoad(gameObject);
    }

    void FixedUpdate()
    {
        if (loadingOperation != null)
        {
            // Checks progress rather than waiting for the operation to finish; loadingComplete
            // limits this block to the first physics step past the threshold.
            if (loadingOperation.progress > 0.99f && !loadingComplete)
            {
                loadingComplete = true;
                DelayInvoke.delayDo(() =>
                {
                    XGlobal.gc();
                }, 5);

                if (gotoGame)
                {
                    // The sound source is destroyed after one clip length by the delayed call
                    // below.
                    AudioSource sound = AudioPlayer.Instance.createSoundSource(XCarCamera.instance.transform, 10, 1, loadCompleteClip);
                    DelayInvoke.delayDo(() =>
                    {
                        if (sound != null) Destroy(sound.gameObject);

                    }, loadCompleteClip.length);

                    if (XGlobal.eventRacing)
                    {
                        eventLoadComplete();
                    }
                    else
                        normalLoadComplete();

                    // Starts the race 0.5 s after completion unless the player has already tapped.
                    DelayInvoke.delayDo(() =>
                    {
                        if (!taped)
                            OnTap(true);
                    }, 0.5f);
                }
                else
                {
                    if (completeAction != null)
                    {
                        // Cleared after its one call so that a later completion does not run it
                        // again.
                        completeAction();
                        completeAction = null;
                    }
                    gameObject.SetActive(false);
                }

            }
        }
    }


    /// <summary>
    /// Does nothing unless go is true, loading has finished and no tap has been taken, and it also
    /// does nothing in the Garage scene. It starts racing, hides the screen after 1 s and scales
    /// the resolution: high quality gives 90% of the stored size with anti-aliasing off (1920x1080
    /// becomes 1728x972), otherwise 50% with 4x anti-aliasing (960x540). The frame rate is capped
    /// at 30.
    /// </summary>
    public void OnTap(bool go)
    {
        if (go && !taped && loadingComplete)
        {
            if (Application.loadedLevelName != "Garage")
            {
                taped = true;

                // A RaceScene component must exist in the loaded scene.
                FindObjectOfType<RaceScene>().StartRacing();

                DelayInvoke.delayDo(() =>
                {
                    gameObject.SetActive(false);
                }, 1);

                if (LocalDB.isHighQuality())
                {
                    Screen.SetResolution((int)((float)XGlobal.screenW * 0.9f), (int)((float)XGlobal.screenH * 0.9f), true);
                    QualitySettings.antiAliasing = 0;
                }
                else
                {
                    Screen.SetResolution((int)((float)XGlobal.screenW * 0.5f), (int)((float)XGlobal.screenH * 0.5f), true);
                    QualitySettings.antiAliasing = 4;
                }

                Application.targetFrameRate = 30;
            }
        }
    }


    /// <summary>
    /// Logs and returns if there is no instance. For event races the load starts after 2 s, while
    /// the opponent slots reveal themselves on their own random delays of 0.2 to 2.1 s.
    /// </summary>
    public static void LoadGameLevel(string levelName)
    {
        if (instance == null)
        {
            LogManager.LogError("UILoading is not init");
            return;
        }

        ObjectManager.Instance.clearAll();

        instance.normalPanel.gameObject.SetActive(!XGlobal.eventRacing);
        instance.eventPanel.gameObject.SetActive(XGlobal.eventRacing);


        // Must be set before init, which branches on it.
        gotoGame = true;
        instance.init();
        instance.gameObject.SetActive(true);

        if (XGlobal.eventRacing)
        {
            DelayInvoke.delayDo(() =>
            {
                instance.StartCoroutine(instance.CoLoadLevel(levelName));
            }, 2f);

        }
        else
            instance.StartCoroutine(instance.CoLoadLevel(levelName));
    }

    /// <summary>
    /// Always uses the normal panel; the action runs on completion in place of the race start flow.
    /// </summary>
    public static void LoadGarageLevel(string levelName, Action action = null)
    {
        if (instance == null)
        {
            LogManager.LogError("UILoading is not init");
            return;
        }
        ObjectManager.Instance.clearAll();

        instance.normalPanel.gameObject.SetActive(true);
        instance.eventPanel.gameObject.SetActive(false);

        gotoGame = false;
        instance.completeAction = action;
        instance.init();
        instance.gameObject.SetActive(true);
        instance.StartCoroutine(instance.CoLoadLevel(levelName));
    }

    /// <summary>
    /// Stores the operation so that FixedUpdate can poll it; the coroutine waits until the load
    /// finishes.
    /// </summary>
    IEnumerator CoLoadLevel(string levelName)
    {
        loadingOperation = Application.LoadLevelAsync(levelName);
        yield return loadingOperation;
    }

    /// <summary>
    /// Resets the state of each load so the completion path can fire again; garage loads hide the
    /// title and the player list.
    /// </summary>
    void init()
    {
        loadingComplete = false;
        loadingOperation = null;

        taped = false;

        tipsTxt.gameObject.SetActive(true);

        loadOkTip.SetActive(false);
        loadCircleTip.SetActive(true);

        tipsTxt.text = "Tips: " + XGlobal.instance.generateTips();
        if (gotoGame)
        {
            if (XGlobal.eventRacing)
            {
                initEventState();
                eventRandomLoadOk();
            }
            else
                initNormalState();
        }
        else
        {
            transform.Find("Loading/Title").gameObject.SetActive(false);
            transform.Find("Loading/Player").gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Fills playerList from back to front. Slots below the racer count show an opponent's car and
    /// a freshly generated name, which is also written back to racer.name. Higher slots are hidden,
    /// then the slot at index racerCount is turned on again for the local player. With 3 racers and
    /// 5 slots: slots 0 to 2 hold opponents, slot 3 shows "You" and slot 4 stays hidden. It also
    /// records the last played level.
    /// </summary>
    void initNormalState()
    {
        var racers = XGlobal.instance.curCfgMatch.racers;


        levelTxt.text = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].name;

        transform.Find("Loading/Title").gameObject.SetActive(true);
        transform.Find("Loading/Player").gameObject.SetActive(true);

        sceneTxt.text = XGlobal.instance.curCfgMatch.newShowSceneName;


        XGameConfigs.Racer racer = null;
        int racerCount = racers.Length;

        Transform racerInfo = null;
        for (int i = playerList.Length - 1; i >= 0; i--)
        {
            racerInfo = playerList[i];

            if (i < racerCount)
            {
                racer = racers[i];
                racerInfo.gameObject.SetActive(true);
                racerInfo.Find("Car").GetComponent<Text>().text = XGlobal.instance.getCarNameByIdx(racer.carIndex);
                racer.name = XGlobal.instance.generateRacerName();
                racerInfo.Find("Name").GetComponent<Text>().text = racer.name;
            }
            else
                racerInfo.gameObject.SetActive(false);
        }

        if (playerList.Length > racerCount)
        {
            racerInfo = playerList[racerCount];
            racerInfo.gameObject.SetActive(true);
            racerInfo.Find("Car").GetComponent<Text>().text = XGlobal.instance.getCarNameByIdx(LocalDB.curCarIdx);
            racerInfo.Find("Name").GetComponent<Text>().text = "You";
        }


        LocalDB.updateLastPlaySubLv(XGlobal.curBigLv, XGlobal.curSubLv);
        LocalDB.updateLastPlayBigLv(XGlobal.curBigLv);
    }

    /// <summary>
    /// Same slot layout as initNormalState. Opponents start in the waiting state with car and name
    /// hidden and the global country sprite, while the player's slot at racerCount is ready at once
    /// with its own country icon.
    /// </summary>
    void initEventState()
    {
        eventPanel.Find("Text").GetComponent<Text>().text = "MATCHING...";

        Transform racerInfo = null;
        int racerCount = XGlobal.eventsMatchList[XGlobal.curEventIdx].racers.Length;

        for (int i = eventPlayerList.Length - 1; i >= 0; i--)
        {

            racerInfo = eventPlayerList[i];

            if (i < racerCount)
            {
                racerInfo.gameObject.SetActive(true);
                racerInfo.Find("Car").gameObject.SetActive(false);
                racerInfo.Find("Name").gameObject.SetActive(false);
                racerInfo.Find("TextWaiting").gameObject.SetActive(true);
                racerInfo.Find("IconWaiting").gameObject.SetActive(true);
                racerInfo.Find("TextReady").gameObject.SetActive(false);
                racerInfo.Find("IconReady").gameObject.SetActive(false);
                racerInfo.Find("IconCountry").GetComponent<Image>().sprite = XGlobal.instance.globalCountry;
            }
            else
                racerInfo.gameObject.SetActive(false);
        }

        if (eventPlayerList.Length > racerCount)
        {
            racerInfo = eventPlayerList[racerCount];
            racerInfo.gameObject.SetActive(true);
            racerInfo.Find("Car").GetComponent<Text>().text = XGlobal.instance.getCarNameByIdx(LocalDB.curCarIdx);
            racerInfo.Find("Name").GetComponent<Text>().text = "You";
            racerInfo.Find("TextWaiting").gameObject.SetActive(false);
            racerInfo.Find("IconWaiting").gameObject.SetActive(false);
            racerInfo.Find("TextReady").gameObject.SetActive(true);
            racerInfo.Find("IconReady").gameObject.SetActive(true);
            racerInfo.Find("IconCountry").GetComponent<Image>().sprite = XGlobal.instance.getCountryIconSprite(LocalDB.countryCode);
        }
    }


    void normalLoadComplete()
    {
        loadCircleTip.SetActive(false);

    }


    /// <summary>
    /// Schedules a reveal for each opponent slot after a random delay. racerInfo and racer are
    /// declared inside the loop, so each closure captures its own slot.
    /// </summary>
    void eventRandomLoadOk()
    {
        var racers = XGlobal.eventsMatchList[XGlobal.curEventIdx].racers;

        int racerCount = racers.Length;
        for (int i = eventPlayerList.Length - 1; i >= 0; i--)
        {
            Transform racerInfo = eventPlayerList[i];

            if (i < racerCount)
            {
                var racer = racers[i];
                DelayInvoke.delayDo(() =>
                {
                    racerInfo.Find("Car").gameObject.SetActive(true);
                    racerInfo.Find("Name").gameObject.SetActive(true);
                    racerInfo.Find("Car").GetComponent<Text>().text = XGlobal.instance.getCarNameByIdx(racer.carIndex);

                    // intBase is 1 to 99998 and the offset is 999 to 9999998, because the integer
                    // Random.Range excludes its maximum. The name number falls in [intBase,
                    // intBase + offset) and is written back to the match's racer.
                    var intBase = UnityEngine.Random.Range(1, 99999);
                    racer.name = "Player" + UnityEngine.Random.Range(intBase, intBase + UnityEngine.Random.Range(999, 9999999));
                    racerInfo.Find("Name").GetComponent<Text>().text = racer.name;
                    racerInfo.Find("TextWaiting").gameObject.SetActive(false);
                    racerInfo.Find("IconWaiting").gameObject.SetActive(false);
                    racerInfo.Find("TextReady").gameObject.SetActive(true);
                    racerInfo.Find("IconReady").gameObject.SetActive(true);
                    racerInfo.Find("IconCountry").GetComponent<Image>().sprite = XGlobal.instance.majorCountryImgs[UnityEngine.Random.Range(0, XGlobal.instance.majorCountryImgs.Length)];

                }, UnityEngine.Random.Range(0.2f, 2.1f));
            }

        }
    }

    void eventLoadComplete()
    {
        eventPanel.Find("Text").GetComponent<Text>().text = "MATCH COMPLETE";
    }


    private void hideSelf()
    {
        this.gameObject.SetActive(false);
    }
}

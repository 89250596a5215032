using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The persistent game object made in the Garage scene: the settings the scripts read, the current
/// match, missions, and the messages that outlive a scene (RestartGame, BackToGarage).
/// </summary>
public class XGlobal : MonoBehaviour, MsgMediator
{
	public static XGlobal instance;

	public static int curBigLv = 0;
	public static int curSubLv = 0;
	public static bool eventRacing = false;
	public static List<XGameConfigs.Match> eventsMatchList = new List<XGameConfigs.Match>();
	public static int curEventIdx = 0;
	public static int screenW;
	public static int screenH;
	public static bool canFreeRepair = false;
	public static bool isPlayerHappy = false;
	public static int curCompleteAchieveCount = 0;

	public enum GameSound
	{
		RaceStart, sfx_countdown_warning_loop, sfx_result_count, voice_no_good, voice_uoh, voice_oh_man
	}

	public enum UM_PAGE
	{
		PlayGame, RatingGame, BuyPaint, BuyWheel, BuySpoiler
	}

	[Serializable]
	public class VipSet
	{
		public float levelReward;
		public float carDamageOff;
		public float carBuyOff;
		public bool paintForFree;
	}

	/// <summary>Ten paint colours; the colour slots 10 and 11 are the car's two decals.</summary>
	public Color[] carColors;
	public Sprite[] carWheelImgs;
	public Sprite[] carSpoilerImgs;
	public GameObject gameUIPrefab;
	public Sprite globalCountry;
	/// <summary>Country icons, each named by its country code.</summary>
	public Sprite[] majorCountryImgs;
	public VipSet[] vipSet;
	public string[] tips;
	public string[] racerNames;
	public int freeGold = 100;

	public XGameConfigs.Match curCfgMatch
	{
		get
		{
			if (eventRacing) return eventsMatchList[curEventIdx];
			return XGameConfigs.instance.matchLevels[curBigLv].matches[curSubLv];
		}
	}

	private void Awake()
	{
		// Reloading the Garage makes a second XGlobal, which gives way to the first.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		screenW = Screen.width;
		screenH = Screen.height;
		MsgFacade.registorMediator(this);
		new XUser();
		IvyCloudNew.Instance.RequestEventList(onEventList);
	}

	[Serializable]
	private class EventList
	{
		public List<XGameConfigs.Match> matches;
	}

	/// <summary>The event list has arrived: the events are kept and the main menu stops waiting.</summary>
	private void onEventList(string reply)
	{
		if (reply == null) return;
		EventList events = new EventList();
		JsonUtility.FromJsonOverwrite("{\"matches\":" + reply + "}", events);
		eventsMatchList = events.matches;
		LocalDB.extraDataGetted = true;
		MsgFacade.sendMsg(MsgFacade.MsgType.GetExtraDataSuccess);
	}

	public static void gc()
	{
		GC.Collect();
	}

	/// <summary>Credits the free coins and starts their wait again.</summary>
	public static void getFreeGold()
	{
		LocalDB.updateGold(instance.freeGold);
		LocalDB.updateFreeCoinStartTime(DateTimeOffset.Now.ToUnixTimeSeconds());
		MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
	}

	/// <summary>The analytics page call: logged.</summary>
	public void setUMPage(UM_PAGE page)
	{
		LogManager.LogInfo("UM page: " + page);
	}

	/// <summary>Turns the rank data's "^_^ysk^_^XXXX" marks back into the characters (XXXX in hex).</summary>
	public string decodeUserName(string name)
	{
		const string MARK = "^_^ysk^_^";
		if (string.IsNullOrEmpty(name)) return name;
		StringBuilder sb = new StringBuilder();
		int i = 0;
		while (i < name.Length)
		{
			if (string.CompareOrdinal(name, i, MARK, 0, MARK.Length) == 0 && i + MARK.Length + 4 <= name.Length)
			{
				sb.Append((char)Convert.ToInt32(name.Substring(i + MARK.Length, 4), 16));
				i += MARK.Length + 4;
			}
			else
			{
				sb.Append(name[i++]);
			}
		}
		return sb.ToString();
	}

	public Sprite getCountryIconSprite(string code)
	{
		if (majorCountryImgs != null)
		{
			foreach (Sprite s in majorCountryImgs)
			{
				if (s != null && s.name == code) return s;
			}
		}
		return globalCountry;
	}

	/// <summary>Sends the driver name to the server; on success it is saved.</summary>
	public void submitDriverName(string name, Action<bool> done = null, bool showTip = false)
	{
		IvyCloudNew.Instance.SubmitDriverName(name, (reply) =>
		{
			bool success = reply != null;
			if (success)
			{
				LocalDB.updateDriverName(name);
			}
			else if (showTip)
			{
				TipManager.showTip(TipManager.TipMode.Normal, "Submit failed, please try again.", null);
			}
			if (done != null) done(success);
		});
	}

	/// <summary>Requests the current event's leaderboard for the player, hands it to the rank dialog, then calls done.</summary>
	public void requestEventRank(RankDlg dlg, Action done)
	{
		IvyCloudNew.Instance.RequestRank(eventsMatchList[curEventIdx].newRankTag, getRankName(), (reply) =>
		{
			dlg.setRankInfo(reply);
			if (done != null) done();
		});
	}

	/// <summary>The name the player's event scores are sent and read under: until the server has the driver name, the name chosen here.</summary>
	public string getRankName()
	{
		return LocalDB.getDriverName().Equals("NoneYsk") ? LocalDB.playerChangedName : LocalDB.getDriverName();
	}

	public void checkMissionProgress()
	{
		int complete = 0;
		foreach (XGameConfigs.MissionSet m in XGameConfigs.instance.achievements)
		{
			if (LocalDB.getMissionCount(false, m.type) >= m.completeNum) complete++;
		}
		curCompleteAchieveCount = complete;
	}

	/// <summary>Counts progress on the daily tasks of that type.</summary>
	public void updateTask(XGameConfigs.MissionType type, int count = 1)
	{
		LocalDB.updateMissionCount(true, type, LocalDB.getMissionCount(true, type) + count);
	}

	/// <summary>Counts progress on the achievements of that type.</summary>
	public void updateAchieve(XGameConfigs.MissionType type, int count = 1)
	{
		LocalDB.updateMissionCount(false, type, LocalDB.getMissionCount(false, type) + count);
	}

	/// <summary>An upgrade was bought: counts it today, and sets the upgraded and fully upgraded car counts.</summary>
	public void updateUpgradeCarMission()
	{
		updateTask(XGameConfigs.MissionType.UpgradeCar);
		int upgraded = 0;
		int full = 0;
		for (int i = XGameConfigs.instance.cars.Count - 1; i >= 0; i--)
		{
			if (LocalDB.getCarTopSpeedLevel(i) + LocalDB.getCarAccLevel(i) + LocalDB.getCarNosSpeedLevel(i) + LocalDB.getCarHandleLevel(i) > 0) upgraded++;
			if (LocalDB.isCarFullLv(i)) full++;
		}
		LocalDB.updateMissionCount(false, XGameConfigs.MissionType.UpgradeCar, upgraded);
		LocalDB.updateMissionCount(false, XGameConfigs.MissionType.FullLevelCar, full);
	}

	public int getCarIdxByName(string name)
	{
		return XGameConfigs.instance.cars.FindIndex(c => c.name == name);
	}

	public string getCarNameByIdx(int idx)
	{
		return XGameConfigs.instance.cars[idx].name;
	}

	/// <summary>A racer's upgrade level from its performance (0..1) of the car's highest level.</summary>
	public int getCarPerformanceLevel(int car, float performance)
	{
		int maxLevel = XGameConfigs.instance.cars[car].upgradePrices.Length;
		return Mathf.Clamp(Mathf.RoundToInt(performance * maxLevel), 0, maxLevel);
	}

	public string generateTips()
	{
		return tips[UnityEngine.Random.Range(0, tips.Length)];
	}

	public string generateRacerName()
	{
		return racerNames[UnityEngine.Random.Range(0, racerNames.Length)];
	}

	public void handleMsg(MsgFacade.MsgType msgId, object body, Action action)
	{
		switch (msgId)
		{
			case MsgFacade.MsgType.RestartGame:
				UILoading.LoadGameLevel(curCfgMatch.scene);
				break;
			case MsgFacade.MsgType.BackToGarage:
				UILoading.LoadGarageLevel("Garage");
				break;
		}
	}

	public void removeMsgListener()
	{
		MsgFacade.removeMediator(this);
	}
}

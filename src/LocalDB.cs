using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's saved data, kept in PlayerPrefs; save() writes it. Gold and diamonds are handed out
/// salted like the prices: they read as the amount less 928746, and the purchase code adds the
/// salt back before it compares.
/// </summary>
public static class LocalDB
{
	private const int SALT = 928746;

	public enum UpStateCar { COLOR, WHEEL, TAIL }

	public enum ControlMode { Tilt, Button }

	/// <summary>Set once the server's extra data (the event list) has arrived this session.</summary>
	public static bool extraDataGetted = false;

	public static bool hasFreeAd = false;

	public static int gold { get { return PlayerPrefs.GetInt("Gold", 0) - SALT; } }

	public static int diamond { get { return PlayerPrefs.GetInt("Diamond", 0) - SALT; } }

	public static void updateGold(int delta) { PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold", 0) + delta); }

	public static void updateDiamond(int delta) { PlayerPrefs.SetInt("Diamond", PlayerPrefs.GetInt("Diamond", 0) + delta); }

	/// <summary>-1 for a player with no VIP level.</summary>
	public static int vipLv { get { return PlayerPrefs.GetInt("VipLv", -1); } }

	public static int curCarIdx
	{
		get { return PlayerPrefs.GetInt("CurCarIdx", 0); }
		set { PlayerPrefs.SetInt("CurCarIdx", value); }
	}

	public static bool hasForceGuide
	{
		get { return PlayerPrefs.GetInt("ForceGuide", 1) == 1; }
		set { PlayerPrefs.SetInt("ForceGuide", value ? 1 : 0); }
	}

	public static void save() { PlayerPrefs.Save(); }

	#region car upgrades
	public static int getCarTopSpeedLevel(int car) { return PlayerPrefs.GetInt("CarTopSpeed" + car, 0); }
	public static int getCarAccLevel(int car) { return PlayerPrefs.GetInt("CarAcc" + car, 0); }
	public static int getCarNosSpeedLevel(int car) { return PlayerPrefs.GetInt("CarNosSpeed" + car, 0); }
	public static int getCarHandleLevel(int car) { return PlayerPrefs.GetInt("CarHandle" + car, 0); }
	public static void updateCarTopSpeedLevel(int car, int lv) { PlayerPrefs.SetInt("CarTopSpeed" + car, lv); refreshCarLevels(car); }
	public static void updateCarAccLevel(int car, int lv) { PlayerPrefs.SetInt("CarAcc" + car, lv); refreshCarLevels(car); }
	public static void updateCarNosSpeedLevel(int car, int lv) { PlayerPrefs.SetInt("CarNosSpeed" + car, lv); refreshCarLevels(car); }
	public static void updateCarHandleLevel(int car, int lv) { PlayerPrefs.SetInt("CarHandle" + car, lv); refreshCarLevels(car); }

	/// <summary>The player's car data reads its levels again, so the next race runs at them.</summary>
	private static void refreshCarLevels(int car) { XUser.instance.GetCarData(car).updateCarProperty(); }

	/// <summary>Car 0 is the new player's car; the others are unlocked once bought.</summary>
	public static bool isCarUnlocked(int car, string name) { return PlayerPrefs.GetInt("CarUnlocked" + name, car == 0 ? 1 : 0) == 1; }

	public static bool isCarFullLv(int car) { return PlayerPrefs.GetInt("CarFullLv" + car, 0) == 1; }
	public static void updateCarFullLv(int car, bool full) { PlayerPrefs.SetInt("CarFullLv" + car, full ? 1 : 0); }

	public static void updateCarReducedMaintainNum(int car, int num)
	{
		PlayerPrefs.SetInt("CarMaintain" + car, PlayerPrefs.GetInt("CarMaintain" + car, 0) + num);
	}
	#endregion

	#region paint, wheels and spoilers
	/// <summary>The applied colour, wheel or spoiler slot of a car; -1 when nothing is stored.</summary>
	public static int getCarCurSTATE(int car, UpStateCar state) { return PlayerPrefs.GetInt("CarState" + state + car, -1); }

	public static void updateCarCurSTATE(int car, int idx, UpStateCar state) { PlayerPrefs.SetInt("CarState" + state + car, idx); }

	/// <summary>Slot 0 of the wheels and spoilers comes with the car; every colour is bought.</summary>
	public static bool isCarStateUnlocked(int car, int idx, UpStateCar state)
	{
		return PlayerPrefs.GetInt("CarStateUnlocked" + state + car + "_" + idx, idx == 0 && state != UpStateCar.COLOR ? 1 : 0) == 1;
	}

	public static void updateCarStateUnlocked(int car, int idx, bool unlocked, UpStateCar state)
	{
		PlayerPrefs.SetInt("CarStateUnlocked" + state + car + "_" + idx, unlocked ? 1 : 0);
	}
	#endregion

	#region levels and stars
	public static int getSubLevelStar(int big, int sub) { return PlayerPrefs.GetInt("Star" + big + "_" + sub, 0); }

	/// <summary>Keeps the best result.</summary>
	public static void updateSubLevelStar(int big, int sub, int stars)
	{
		if (stars > getSubLevelStar(big, sub)) PlayerPrefs.SetInt("Star" + big + "_" + sub, stars);
	}

	public static int getBigLevelStar(int big)
	{
		int sum = 0;
		for (int i = XGameConfigs.instance.matchLevels[big].matches.Length - 1; i >= 0; i--) sum += getSubLevelStar(big, i);
		return sum;
	}

	/// <summary>Level 0, a level unlocked by play or by purchase, or one whose star requirement the player's stars meet.</summary>
	public static bool isBigLevelUnlocked(int big)
	{
		if (big == 0 || PlayerPrefs.GetInt("BigUnlocked" + big, 0) == 1 || PlayerPrefs.GetInt("BigForceUnlocked" + big, 0) == 1) return true;
		int stars = 0;
		for (int i = XGameConfigs.instance.matchLevels.Length - 1; i >= 0; i--) stars += getBigLevelStar(i);
		return stars >= XGameConfigs.instance.matchLevels[big].unlockStarNum;
	}

	public static void updateBigLevelUnlocked(int big, bool unlocked) { PlayerPrefs.SetInt("BigUnlocked" + big, unlocked ? 1 : 0); }

	public static void updateBigLevelForceUnlocked(int big, bool unlocked) { PlayerPrefs.SetInt("BigForceUnlocked" + big, unlocked ? 1 : 0); }

	/// <summary>The furthest big level the player can enter.</summary>
	public static int getCurMaxBigLv()
	{
		int max = 0;
		for (int i = XGameConfigs.instance.matchLevels.Length - 1; i > 0 && max == 0; i--)
		{
			if (isBigLevelUnlocked(i)) max = i;
		}
		return max;
	}

	/// <summary>Keeps the shortest time.</summary>
	public static void updateLevelBestTime(int big, int sub, float time)
	{
		string key = "BestTime" + big + "_" + sub;
		if (!PlayerPrefs.HasKey(key) || time < PlayerPrefs.GetFloat(key)) PlayerPrefs.SetFloat(key, time);
	}

	public static void updateLastPlayBigLv(int big) { PlayerPrefs.SetInt("LastPlayBigLv", big); }

	public static void updateLastPlaySubLv(int big, int sub) { PlayerPrefs.SetInt("LastPlaySubLv" + big, sub); }
	#endregion

	#region missions
	public static int getMissionCount(bool daily, XGameConfigs.MissionType type) { return PlayerPrefs.GetInt((daily ? "Task" : "Achieve") + type, 0); }

	public static void updateMissionCount(bool daily, XGameConfigs.MissionType type, int count) { PlayerPrefs.SetInt((daily ? "Task" : "Achieve") + type, count); }
	#endregion

	#region driver
	public static string getDriverName() { return PlayerPrefs.GetString("DriverName", "NoneYsk"); }

	public static void updateDriverName(string name) { PlayerPrefs.SetString("DriverName", name); }

	/// <summary>The name the player chose here, sent to the server as the driver name.</summary>
	public static string playerChangedName { get { return PlayerPrefs.GetString("PlayerChangedName", "Player"); } }

	public static void updatePlayerChangedName(string name) { PlayerPrefs.SetString("PlayerChangedName", name); }

	public static string countryCode { get { return PlayerPrefs.GetString("CountryCode", "NONE"); } }

	/// <summary>Takes the country from this machine's region, when it has one.</summary>
	public static void checkCountryCode()
	{
		string code = RegionInfo.CurrentRegion.TwoLetterISORegionName;
		if (code.Length == 2 && code != "IV") PlayerPrefs.SetString("CountryCode", code.ToLowerInvariant());
	}

	public static void updateServerTime(long seconds) { PlayerPrefs.SetString("ServerTime", seconds.ToString()); }
	#endregion

	#region settings
	public static bool soundOn { get { return PlayerPrefs.GetInt("SoundOn", 1) == 1; } }
	public static bool musicOn { get { return PlayerPrefs.GetInt("MusicOn", 1) == 1; } }
	public static float soundVolume { get { return PlayerPrefs.GetFloat("SoundVolume", 1f); } }
	public static float musicVolume { get { return PlayerPrefs.GetFloat("MusicVolume", 1f); } }
	public static ControlMode controlMode { get { return (ControlMode)PlayerPrefs.GetInt("ControlMode", 0); } }
	public static bool isHighQuality() { return PlayerPrefs.GetInt("HighQuality", 1) == 1; }
	public static void updateHighQuality(bool on) { PlayerPrefs.SetInt("HighQuality", on ? 1 : 0); }
	public static void updateBlurState(bool on) { PlayerPrefs.SetInt("Blur", on ? 1 : 0); }
	#endregion

	#region free coins
	/// <summary>99999 or more turns the free coins off.</summary>
	public static int freeCoinCount { get { return PlayerPrefs.GetInt("FreeCoinCount", 0); } }

	/// <summary>Seconds since 1970 when the free-coin wait began.</summary>
	public static long getFreeCoinStartTime() { return long.Parse(PlayerPrefs.GetString("FreeCoinStartTime", "0")); }

	public static void updateFreeCoinStartTime(long seconds) { PlayerPrefs.SetString("FreeCoinStartTime", seconds.ToString()); }
	#endregion
}

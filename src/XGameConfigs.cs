/*
 * Holds the game's design-time data as one scene object reached through a static instance: cars
 * with stats and prices, match levels and their races, rewards, upgrade step sizes, and daily
 * tasks and achievements. The first copy to wake becomes the instance and survives scene loads. In
 * play mode, every car price in it is then shifted once by a fixed constant. Code reading prices
 * from instance sees the shifted values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class XGameConfigs : MonoBehaviour 
{
 	public static XGameConfigs instance = null;

	public List<Car> cars;
	
	private void Awake()
	{	
		// A second copy never becomes instance and is not kept across scene loads.
		if(instance != null){ Debug.LogWarning("Already has XGameConfigs object."); return; }
		instance = this;
		DontDestroyOnLoad (gameObject);
		
		// The class runs in edit mode, so Awake also fires in the editor. This check keeps the
		// price shift from being applied to values while they are being edited.
		if(Application.isPlaying)
            addSalt();
	}

    /// <summary>
    /// Adds the same negative constant to each car's unlock price, its full-upgrade price and all
    /// four fields of every upgrade price. This runs once per play session, through the first
    /// instance's Awake. Calling it again would shift the prices a second time. An empty or null
    /// list leaves everything unchanged.
    /// </summary>
    void addSalt()
    {
        if (cars != null && cars.Count > 0)
        {
            for (int i = cars.Count - 1; i >= 0; i--)
            {
                XGameConfigs.Car car = cars[i];
                car.unlockPrice.price += -928746;
                car.fullUpgradePrice.price += -928746;
                // upgradePrices is an array of structs, so indexing the array changes each element
                // in place. Changing a struct copied out of the array would not persist.
                for (int m = 0, n = car.upgradePrices.Length; m < n; m++)
                {
                    car.upgradePrices[m].acc += -928746;
                    car.upgradePrices[m].handle += -928746;
                    car.upgradePrices[m].nosSpeed += -928746;
                    car.upgradePrices[m].topSpeed += -928746;
                }
            }
        }
    }
	
	public enum CarRange
	{
		D = 0, C, B, A, S, None
	}
	
	[System.Serializable]
	public class Car
	{
		public string name;
		public Sprite title;
		public float topSpeed;
		public float acc;
		public float nosSpeed;
		public float handle;
		/// <summary>
		/// CarRange runs from D = 0 up to S. None is placed after S.
		/// </summary>
		public CarRange carRangeId = CarRange.A;
		public CarPrice unlockPrice;
		public Price[] upgradePrices;
		public CarPrice fullUpgradePrice;
		public Color color;
		public UnityEngine.Object standard;
		public UnityEngine.Object lowpoly;
		public Sprite carRange;
		public Sprite decalSprite;
		public Sprite decalSprite2;
		public Color decalColor;
		public Color decalColor2;
		public Texture bodyNormalTex;
		public Texture bodyDecalTex;
		public Texture bodyDecalTex2;
	}
	
	public enum PriceType
	{
		Gold = 0, Diamond, Money, Other
	}
	
	[System.Serializable]
	public struct CarPrice
	{
		public PriceType priceType;
		public float price;
	}
	
	[System.Serializable]
	public struct Price
	{
		public PriceType priceType;
		public float topSpeed;
		public float acc;
		public float nosSpeed;
		public float handle;
	}
	
	
	[System.Serializable]
	public class Racer
	{
		public string name;
		public int carIndex;
		public string carName;
		public Color carColor;
		public float performance = 0;
		public int topSpdLevel = 0;
		public int accLevel = 0;
		public int nosSpdLevel = 0;
		public int handleLevel = 0;
	}


    public enum MatchType
	{
		Classic, Elimination, OneVsOne, TimeTrail, TestDrive
	}
	
	[System.Serializable]
	public class Reward
	{
		public int gold = 0;
		public int diamond = 0;
	}


    [System.Serializable]
    public class EventReward
    {
        public Reward firstPosReward;
        public Reward finishReward;
        public Reward top10Reward;
        public Reward top50Reward;
        public Reward top100Reward;
    }
	
	[System.Serializable]
	public class Match
	{
		public MatchType type;
		public string scene;
		public string newShowSceneName;
        public string lastShowSceneName;
		public int playerStartIdx;
		public Racer[] racers;
		public ObstacleAiCarSet[] obstacleAiCars;
		public EventReward lastReward;
        public EventReward newReward;
		public int lap = 1;
		public int needCarIdx = -1;
		public CarRange needCarRange = CarRange.None;
		/// <summary>
		/// The star times array holds three entries by default. The tooltip asks for them to be
		/// filled in starting from the one-star time.
		/// </summary>
		[Tooltip("从一星的时间往下填")]
		public float[] timeStar = new float[3];
		public int unlockStarNum;
        public string newMatchImgUrl;
        public string lastMatchImgUrl;
        public int myNewRank = -1;
        public string startTime;
        public string finishTime;
        public string lastRankTag;
        public string newRankTag;
    }
	
	[System.Serializable]
	public class MatchLevel
	{
		public string name;
		public int unlockStarNum;
        public string saleCarName;
        public int saleCarLevelIdx;
        public float saleCarOldPrice;
        public float saleCarNewPrice;
        public CarPrice unlockPrice;
        public Match[] matches;
        
    }
	
	[System.Serializable]
	public class ObstacleAiCarSet
	{
		public bool clockwise = true;
		public bool detectable = true;
	}
	
	public MatchLevel[] matchLevels;
	public float maxTopSpeed = 500.0f;
	public float maxAcc = 10.0f;
	public float maxNosSpeed = 20.0f;
	public float maxHandle = 30.0f;
	
	public float topSpeedPerLevel = 5;
	public float accPerLevel = -0.1f;
	public float nosSpeedPerLevel = 1.0f;
	public float handlePerLevel = 0.2f;	
	
	public enum MissionType
	{
		TotalMatch = 0, Classic, Vs, Elimination, Timer, TestDrive,
		UpgradeCar, PaintCar, MaintenanceCar, RewriteRecord,
		DriftDistance, FlyTime, BrushPast, SafeDrive,
		SRangeCar, ARangeCar, BRangeCar, CRangeCar, DRangeCar, TotalCar,
		FullLevelCar, UnlockLevel2, UnlockLevel3, UnlockLevel4, UnlockLevel5,
		PerfectLevel1, PerfectLevel2, PerfectLevel3, PerfectLevel4, PerfectLevel5,
		Rank1st, TotalStar, Vip1, Vip2, Vip3, Vip4, Vip5, CompleteTask
	}
	
	[System.Serializable]
	public struct MissionSet
	{
		public MissionType type;
		public int completeNum;
		public string describe;
		public string missionName;
		public XGameConfigs.CarPrice reward;
	}

	public MissionSet[] dailyTasks;
	public MissionSet[] achievements;
	
	/// <summary>
	/// Gives the upper-case display label for a match type. Any value not listed returns an empty
	/// string.
	/// </summary>
	public static string GetMatchTypeName(MatchType t)
	{
		switch(t)
		{
		case MatchType.Classic: 
			return "CLASSIC";
		case MatchType.Elimination: 
			return "ELIMINATION";
		case MatchType.OneVsOne: 
			return "1 VS 1";
		case MatchType.TimeTrail: 
			return "TIME TRAIL";
		case MatchType.TestDrive: 
			return "TEST DRIVE";
		default : 
			return string.Empty;
		}
	}
}

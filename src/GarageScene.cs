using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Garage scene's controller, the start of the game: the main menu, the garage with the current
/// car and the currency, and the screens reached from there.
/// </summary>
public class GarageScene : MonoBehaviour, MsgMediator
{
	public enum PopupState { None, Garage, Shop, ModShop }

	/// <summary>The main menu opens at the game's first start; a later Garage load opens the garage.</summary>
	private static bool started = false;

	public int curCarIdx;
	public int curColorIdx;
	public int curWheelsIdx;
	public int curTailsIdx;
	public XCarController currentCar;
	public Transform carRoot;
	public GameObject uiOperateModShop;
	public PopupState curPopupState = PopupState.None;

	public UIMainMenu mainMenu;
	public GameObject garagePanel;
	public UISelectLevel selectLevel;
	public GameObject matchList;
	public Transform matchListContent;
	public UpgradeCarDlg upgradeCarDlg;
	public DriverInfo driverInfo;
	public RankDlg rankDlg;
	public Text goldTxt;
	public Text diamondTxt;

	private void Awake()
	{
		MsgFacade.registorMediator(this);
	}

	private void Start()
	{
		updateNums();
		if (started)
		{
			setPopupState(PopupState.Garage);
			return;
		}
		started = true;
		showCar();
		mainMenu.show();
	}

	/// <summary>
	/// Garage shows the garage buttons and the car as saved, ModShop opens the mod shop, None hides
	/// both. Shop has no screen here: its message finds no mediator and the current screen stays.
	/// </summary>
	public void setPopupState(PopupState state, Action done = null)
	{
		if (state == PopupState.Shop)
		{
			MsgFacade.sendMsg(MsgFacade.MsgType.ShowShopDlg);
		}
		else
		{
			curPopupState = state;
			if (state == PopupState.Garage) showCar();
			garagePanel.SetActive(state == PopupState.Garage);
			uiOperateModShop.SetActive(state == PopupState.ModShop);
		}
		if (done != null) done();
	}

	/// <summary>The current car from its prefab, with its saved paint or decal, wheel and spoiler.</summary>
	private void showCar()
	{
		if (currentCar != null) Destroy(currentCar.gameObject);
		curCarIdx = LocalDB.curCarIdx;
		XGameConfigs.Car car = XGameConfigs.instance.cars[curCarIdx];
		GameObject go = (GameObject)Instantiate(car.standard);
		go.transform.SetParent(carRoot, false);
		currentCar = go.GetComponent<XCarController>();

		curColorIdx = LocalDB.getCarCurSTATE(curCarIdx, LocalDB.UpStateCar.COLOR);
		Material body = currentCar.bodyRenderer.material;
		if (curColorIdx > 9)
		{
			body.mainTexture = curColorIdx == 10 ? car.bodyDecalTex : car.bodyDecalTex2;
			body.color = curColorIdx == 10 ? car.decalColor : car.decalColor2;
		}
		else
		{
			body.color = curColorIdx >= 0 ? XGlobal.instance.carColors[curColorIdx] : car.color;
		}
		// With nothing saved the prefab's own wheel and spoiler, slot 0, stay on.
		curWheelsIdx = Mathf.Max(0, LocalDB.getCarCurSTATE(curCarIdx, LocalDB.UpStateCar.WHEEL));
		curTailsIdx = Mathf.Max(0, LocalDB.getCarCurSTATE(curCarIdx, LocalDB.UpStateCar.TAIL));
		Garage_ModShop modShop = uiOperateModShop.GetComponent<Garage_ModShop>();
		modShop.SetWheelbyIndexInGarage(curWheelsIdx, go);
		modShop.SetTailbyIndexInGarage(curTailsIdx, go);
	}

	public void updateNums()
	{
		goldTxt.text = (LocalDB.gold + 928746).ToString();
		diamondTxt.text = (LocalDB.diamond + 928746).ToString();
	}

	public void onSelectLevel()
	{
		setPopupState(PopupState.None);
		selectLevel.show();
	}

	/// <summary>Back from the mod shop: the camera returns and the car shows what is saved, not the preview.</summary>
	public void leaveModShop()
	{
		uiOperateModShop.GetComponent<Garage_ModShop>().LeaveModShop();
		setPopupState(PopupState.Garage);
	}

	/// <summary>The garage's quick race: the match after the last one played.</summary>
	public void onQuickRace()
	{
		int bigLv, subLv;
		LowVersionManager.checkNextLv(out bigLv, out subLv);
		loadMatch(bigLv, subLv);
	}

	/// <summary>The current event's race: the first of the server's events, loaded with the matching panel.</summary>
	public void onEventRace()
	{
		if (XGlobal.eventsMatchList.Count == 0) return;
		XGlobal.eventRacing = true;
		XGlobal.curEventIdx = 0;
		UILoading.LoadGameLevel(XGlobal.instance.curCfgMatch.scene);
	}

	private void loadMatch(int bigLv, int subLv)
	{
		XGlobal.curBigLv = bigLv;
		XGlobal.curSubLv = subLv;
		UILoading.LoadGameLevel(XGlobal.instance.curCfgMatch.scene);
	}

	/// <summary>The matches of the chosen level, each locked until the level's stars reach its unlockStarNum.</summary>
	private void showMatchList()
	{
		for (int i = matchListContent.childCount - 1; i >= 0; i--) Destroy(matchListContent.GetChild(i).gameObject);
		XGameConfigs.Match[] matches = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].matches;
		int stars = LocalDB.getBigLevelStar(XGlobal.curBigLv);
		for (int i = 0; i < matches.Length; i++)
		{
			UIMatchListItem item = XUtils.Tools.instantiateUI(XGamePrefabs.instance.uiMatchListItem, matchListContent, new Vector3(0, i * -120, 0)).GetComponent<UIMatchListItem>();
			item.name = "Match" + i;
			item.index = i;
			item.matchType.text = XGameConfigs.GetMatchTypeName(matches[i].type);
			item.fieldName.text = matches[i].newShowSceneName;
			item.updateUnlockedState(stars >= matches[i].unlockStarNum, matches[i].unlockStarNum);
			int subLv = i;
			item.toggle.onValueChanged.AddListener((on) =>
			{
				if (on && item.unlockedState) loadMatch(XGlobal.curBigLv, subLv);
			});
		}
		matchList.SetActive(true);
	}

	public void handleMsg(MsgFacade.MsgType msgId, object body, Action action)
	{
		switch (msgId)
		{
			case MsgFacade.MsgType.ShowGarage:
				setPopupState(PopupState.Garage);
				break;
			case MsgFacade.MsgType.ShowGuideScene:
				loadMatch(0, 0);
				break;
			case MsgFacade.MsgType.ShowSelectMatch:
				showMatchList();
				break;
			case MsgFacade.MsgType.ShowRankDlg:
				// The current event's leaderboard goes to the dialog before it shows.
				if (XGlobal.eventsMatchList.Count > 0) XGlobal.instance.requestEventRank(rankDlg, () => rankDlg.show());
				else rankDlg.show();
				break;
			case MsgFacade.MsgType.UpdateNums:
				updateNums();
				break;
		}
	}

	public void removeMsgListener()
	{
		MsgFacade.removeMediator(this);
	}

	/// <summary>The colour's slot in XGlobal.carColors; -1 when it is none of them.</summary>
	public static int getColorIdx(Color color)
	{
		return Array.IndexOf(XGlobal.instance.carColors, color);
	}
}

/*
 * Builds the Garage scene's object tree and the list item prefabs in code, wiring each button to
 * its screen's handler. FillPrefabs has to run before Build: RankDialog hands the rank cell it
 * made to the new leaderboard, and that cell only exists once FillPrefabs has run. All prefabs
 * hang under GameData.Prefabs, the inactive holder kept across scenes, so their components do not
 * wake until a screen instantiates them. Build also reads the loaded match levels, so the configs
 * must be filled first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The Garage scene's screens and the list item prefabs, in place of the engine's scene and prefab files.
/// </summary>
public static class GarageViews
{
	/// <summary>The leaderboard cell prefab; each Garage load points it at that scene's RankDlg.</summary>
	private static GameObject rankCell;

	/// <summary>
	/// Three of the list item prefabs go onto XGamePrefabs; the rank cell is kept here instead, for
	/// RankDialog.
	/// </summary>
	public static void FillPrefabs(XGamePrefabs prefabs)
	{
		prefabs.uiPaintListItem = ListItem("uiPaintListItem");
		prefabs.uiWheelListItem = ListItem("uiWheelListItem");
		prefabs.uiTailListItem = ListItem("uiTailListItem");

		GameObject match = Views.Node(GameData.Prefabs, "uiMatchListItem");
		Transform t = match.transform;
		UIMatchListItem item = match.AddComponent<UIMatchListItem>();
		item.toggle = match.AddComponent<Toggle>();
		item.matchType = Views.Label(t, "Type");
		item.fieldName = Views.Label(t, "Field");
		item.lockImage = Views.Icon(t, "Lock");
		Views.Label(item.lockImage.transform, "Text");
		// Each match shows three stars, and each has a gray icon and a lit one.
		item.grayStars = new Image[3];
		item.stars = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			item.grayStars[i] = Views.Icon(t, "GrayStar" + i);
			item.stars[i] = Views.Icon(t, "Star" + i).gameObject;
		}
		prefabs.uiMatchListItem = match;

		// The cell outlives the scene, so each Build points it at its own RankDlg. Cells made from
		// it then reach the current scene's dialog.
		rankCell = Views.Node(GameData.Prefabs, "RankItem");
		RankItemScrollCallBack cell = rankCell.AddComponent<RankItemScrollCallBack>();
		cell.rankNumTxt = Views.Label(rankCell.transform, "RankNum");
		cell.rankNumObj = cell.rankNumTxt.gameObject;
		cell.playerNameTxt = Views.Label(rankCell.transform, "Name");
		cell.playerTimeTxt = Views.Label(rankCell.transform, "Time");
		cell.carNameTxt = Views.Label(rankCell.transform, "Car");
		cell.countryImg = Views.Icon(rankCell.transform, "Country");
	}

	/// <summary>A paint, wheel or spoiler button: its image, the lock icon and the check mark.</summary>
	private static GameObject ListItem(string name)
	{
		GameObject go = Views.Node(GameData.Prefabs, name);
		go.AddComponent<Image>().sprite = GameData.Blank(name);
		go.AddComponent<UIButton>();
		Views.Icon(go.transform, "Icon-Lock");
		// The check mark starts hidden.
		Views.Icon(go.transform, "Image").gameObject.SetActive(false);
		return go;
	}

	/// <summary>
	/// GarageScene/CarRoot holds the car; GarageScene/UI the screens, the mod shop two levels below
	/// GarageScene as it looks for it there.
	/// </summary>
	public static void Build()
	{
		GameObject root = new GameObject("GarageScene");
		GarageScene scene = root.AddComponent<GarageScene>();
		scene.carRoot = GameData.Child(root.transform, "CarRoot").transform;
		// showCar parents the car under CarRoot, so turning this node turns whichever car is
		// shown.
		scene.carRoot.gameObject.AddComponent<DragRotate>();
		Transform ui = Views.Node(root.transform, "UI").transform;
		scene.goldTxt = Views.Label(ui, "Gold");
		scene.diamondTxt = Views.Label(ui, "Diamond");

		GameObject menuGo = Views.Node(ui, "MainMenu", false);
		UIMainMenu menu = scene.mainMenu = menuGo.AddComponent<UIMainMenu>();
		Views.Button(menuGo.transform, "Start", menu.onStart, "START");
		Views.Button(menuGo.transform, "Setting", menu.onSetting, "SETTING");
		Views.Button(menuGo.transform, "Back", menu.onBack, "BACK");
		Views.Label(ui, "WaitMask", "LOADING...").gameObject.SetActive(false);

		Transform garage = (scene.garagePanel = Views.Node(ui, "Garage", false)).transform;
		Views.Button(garage, "Btn-Race", scene.onQuickRace, "RACE");
		Views.Button(garage, "Btn-Event", scene.onEventRace, "EVENT");
		Views.Button(garage, "Btn-Levels", scene.onSelectLevel, "LEVELS");
		// The lambda reads scene.upgradeCarDlg when tapped, because the dialog is only assigned
		// further down. A method group bound here would be bound to null. Btn-Driver works the
		// same way.
		Views.Button(garage, "Btn-Upgrade", () => scene.upgradeCarDlg.show(), "UPGRADE");
		Views.Button(garage, "Btn-ModShop", () => scene.setPopupState(GarageScene.PopupState.ModShop), "MOD SHOP");
		Views.Button(garage, "Btn-Driver", () => scene.driverInfo.show(), "DRIVER");

		// The level buttons are made from XGameConfigs.instance.matchLevels, which must already be
		// filled.
		scene.selectLevel = SelectLevel(ui, scene);
		scene.matchList = Views.Node(ui, "MatchList", false);
		scene.matchListContent = Views.Node(scene.matchList.transform, "List").transform;
		// Back from the match list reopens the level selection rather than the garage.
		Views.Button(scene.matchList.transform, "Back", () => { scene.matchList.SetActive(false); scene.selectLevel.show(); }, "BACK");
		scene.upgradeCarDlg = UpgradeDlg(ui);
		scene.uiOperateModShop = ModShop(ui, scene);
		scene.driverInfo = DriverDlg(ui);
		scene.rankDlg = RankDialog(ui);
		root.AddComponent<TestDlgAnim>().testDlg = scene.upgradeCarDlg;
	}

	/// <summary>A button whose tap hands itself to the screen's commonClick, which tells the buttons apart by name.</summary>
	private static void Common(Transform parent, string name, Action<GameObject> click, string text)
	{
		// The button is made with no action; the listener then captures b itself so that click
		// receives the button's GameObject.
		Button b = Views.Button(parent, name, null, text);
		b.onClick.AddListener(() => click(b.gameObject));
	}

	private static UISelectLevel SelectLevel(Transform ui, GarageScene scene)
	{
		GameObject go = Views.Node(ui, "SelectLevel", false);
		UISelectLevel select = go.AddComponent<UISelectLevel>();
		select.levelItems = new List<Transform>();
		XGameConfigs.MatchLevel[] levels = XGameConfigs.instance.matchLevels;
		for (int i = 0; i < levels.Length; i++)
		{
			// The loop variable is copied because a for loop's variable is shared across
			// iterations. With 3 levels, capturing i would hand 3 to every button's handler.
			int level = i;
			Transform item = Views.Button(go.transform, "Level" + i, () => select.onClickLevelBtn(level), levels[i].name).transform;
			Views.Label(Views.Node(item, "AllStar").transform, "Text");
			Views.Label(Views.Node(item, "UnlockStar").transform, "Text");
			Views.Label(item, "New", "NEW");
			select.levelItems.Add(item);
		}
		Transform panel = (select.unlockedBigLevel = Views.Node(go.transform, "UnlockPanel", false)).transform;
		select.NumStartNeed = Views.Label(panel, "NumStarNeed");
		select.LockNeedDiamond = Views.Label(panel, "LockNeedDiamond");
		Views.Button(panel, "Unlock", select.onUnlock, "UNLOCK");
		Views.Button(panel, "Close", select.onClose, "CLOSE");
		// Returning to the Garage state also rebuilds the car from what is saved, through showCar.
		Views.Button(go.transform, "Back", () => { select.hide(); scene.setPopupState(GarageScene.PopupState.Garage); }, "BACK");
		return select;
	}

	private static UpgradeCarDlg UpgradeDlg(Transform ui)
	{
		GameObject go = Views.Node(ui, "UpgradeCarDlg", false);
		Transform t = go.transform;
		UpgradeCarDlg dlg = go.AddComponent<UpgradeCarDlg>();
		// Each stat panel's Btn-Upgrade calls the matching upgrade method of this dialog.
		dlg.topSpeedPanel = StatPanel(t, "TopSpeed", dlg.onUpgradeTopSpeed);
		dlg.accPanel = StatPanel(t, "Acc", dlg.onUpgradeAcc);
		dlg.nosSpeedPanel = StatPanel(t, "NosSpeed", dlg.onUpgradeNosSpeed);
		dlg.handlePanel = StatPanel(t, "Handle", dlg.onUpgradeHandle);
		dlg.fullBtn = Views.Button(t, "Btn-Full", dlg.onFullUpgrade, "FULL UPGRADE").transform;
		Views.Label(dlg.fullBtn, "Price");
		dlg.freeCoinBtn = Views.Button(t, "Btn-FreeCoin", dlg.onFreeGold, "FREE COINS").gameObject;
		Views.Button(t, "Btn-Next", dlg.onNext, "NEXT");
		Views.Button(t, "Close", () => dlg.hide(), "CLOSE");
		return dlg;
	}

	/// <summary>A stat: its level, the value now ("Max/Lab-Before") and after, the price in gold or diamonds, the upgrade mark.</summary>
	private static Transform StatPanel(Transform parent, string name, UnityAction upgrade)
	{
		Transform p = Views.Node(parent, name).transform;
		Views.Label(p, "Lab-Level");
		Views.Label(Views.Node(p, "Max").transform, "Lab-Before");
		Views.Label(p, "Lab- After");
		// Both price labels are named Lab-Price, so a path tells them apart only by the icon above
		// them.
		Views.Label(Views.Icon(p, "Icon-Gold").transform, "Lab-Price");
		Views.Label(Views.Icon(p, "Icon-Diamond").transform, "Lab-Price");
		// The upgrade mark starts hidden.
		Views.Icon(p, "upgrade").gameObject.SetActive(false);
		Views.Button(p, "Btn-Upgrade", upgrade, "UPGRADE");
		return p;
	}

	private static GameObject ModShop(Transform ui, GarageScene scene)
	{
		GameObject go = Views.Node(ui, "ModShop", false);
		Garage_ModShop shop = go.AddComponent<Garage_ModShop>();
		Transform tab = Views.Node(go.transform, "ModTab").transform;
		Views.Button(tab, "Btn-Paint", shop.onModTabPaintin, "PAINT");
		Views.Button(tab, "Btn-Wheels", shop.onModTabWheels, "WHEELS");
		Views.Button(tab, "Btn-Spoiler", shop.onModTabTails, "SPOILER");
		Views.Button(tab, "Back", scene.leaveModShop, "BACK");
		// Painting has no free apply, so Operate gets null for it.
		Operate(go.transform, "OperatePainting", shop, shop.onPaintColor, null);
		Operate(go.transform, "OperateWheels", shop, shop.onFixWheel, shop.onFixWheelFree);
		Operate(go.transform, "OperateSpoiler", shop, shop.onFixTail, shop.onFixTailFree);
		return go;
	}

	/// <summary>A mod panel: the item row, the price, Confirm (buy or apply), the free apply ("ads") and Back to the tabs.</summary>
	private static void Operate(Transform parent, string name, Garage_ModShop shop, UnityAction confirm, UnityAction free)
	{
		Transform p = Views.Node(parent, name, false).transform;
		Views.Node(p, "HorzLayoutGroup");
		Views.Label(Views.Icon(p, "Icon").transform, "Price");
		Views.Button(p, "Btn-Confirm", confirm, "APPLY");
		// Without a free action an empty "ads" node still stands in the same place, so every mod
		// panel has that child.
		if (free != null) Views.Button(p, "ads", free, "FREE");
		else Views.Node(p, "ads");
		// Back in a mod panel calls InitModShop rather than leaving the shop.
		Views.Button(p, "Back", shop.InitModShop, "BACK");
	}

	private static DriverInfo DriverDlg(Transform ui)
	{
		GameObject go = Views.Node(ui, "DriverInfo", false);
		Transform t = go.transform;
		DriverInfo info = go.AddComponent<DriverInfo>();
		go.AddComponent<Animator>();
		info.careerTxt = Views.Label(t, "Career");
		info.starTxt = Views.Label(t, "Star");
		info.carTxt = Views.Label(t, "Car");
		info.achieveTxt = Views.Label(t, "Achieve");
		info.driverTxt = Views.Label(t, "Driver");
		// Program's "type" command writes the typed name into this field by path.
		info.inputTxt = Views.Node(t, "Input").AddComponent<InputField>();
		Common(t, "Btn-ChangeName", info.commonClick, "CHANGE NAME");
		Common(t, "Btn-Rank", info.commonClick, "RANK");
		Views.Button(t, "Close", () => info.hide(), "CLOSE");
		return info;
	}

	/// <summary>The leaderboard: the player's row, the list of cells or the failure text, the Global tab.</summary>
	private static RankDlg RankDialog(Transform ui)
	{
		GameObject go = Views.Node(ui, "RankDlg", false);
		Transform t = go.transform;
		RankDlg dlg = go.AddComponent<RankDlg>();
		// The player's own row sits at BG/Player, apart from the scrolled cells.
		Transform player = Views.Node(Views.Node(t, "BG").transform, "Player").transform;
		Views.Label(player, "RankNum");
		Views.Label(player, "Name");
		Views.Label(player, "Time");
		Views.Node(Views.Node(t, "RankTab").transform, "Btn-Global").AddComponent<Toggle>();
		Transform board = Views.Node(t, "Board").transform;
		dlg.panel = Views.Node(board, "List").transform;
		Views.Label(board, "RankFailed", "NO RANKING");
		// The scroll rect lives on the List node and makes its cells from rankCell.
		dlg.verticalScrollRect = dlg.panel.gameObject.AddComponent<LoopVerticalScrollRect>();
		dlg.verticalScrollRect.prefabSource = rankCell;
		rankCell.GetComponent<RankItemScrollCallBack>().rankDlg = dlg;
		Common(t, "Close", dlg.commonClick, "CLOSE");
		Common(t, "Change", dlg.commonClick, "CHANGE");
		return dlg;
	}
}

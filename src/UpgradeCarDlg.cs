/*
 * A popup that lets the player raise four stats of the current car (top speed, acceleration, nos
 * speed, handling) one level at a time, or all to the top level at once, paying gold or diamonds.
 * Each upgrade handler reads the stored level, looks up the price row for that level, and passes a
 * success callback to doBuy. doBuy scales the price by the VIP factor, checks and charges the
 * balance, then runs the callback. The callback writes the new level, calls updateLabs to redraw
 * every panel, and replays that panel's "upgrade" effect. The popup also shows a timed free-coin
 * button, and onNext leaves either to a car-sale dialog or the garage.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UpgradeCarDlg : BasePopupUI
{
	/// <summary>
	/// Each stat panel is searched by child path in updateLabs and the upgrade handlers
	/// ("Lab-Level", "Lab- After", "Max/Lab-Before", "Icon-Gold/Lab-Price",
	/// "Icon-Diamond/Lab-Price", "upgrade"); Transform.Find returns null for a missing path, so
	/// renaming a child throws when the panel is drawn.
	/// </summary>
	public Transform topSpeedPanel;
	public Transform accPanel;
	public Transform nosSpeedPanel;
	public Transform handlePanel;
	/// <summary>
	/// Must have a child named "Price" holding a Text; it is hidden once all four stats are maxed.
	/// </summary>
	public Transform fullBtn;
	/// <summary>
	/// Shown only when the free-coin wait has passed; onFreeGold hides it again on click.
	/// </summary>
	public GameObject freeCoinBtn;

	/// <summary>
	/// Labels are refreshed before the free-coin button is decided, so the panels are correct even
	/// when the button stays hidden.
	/// </summary>
	override public void show (Action showCompleteEvent=null, object data=null)
	{
		base.show (showCompleteEvent, data);

		updateLabs ();

		// At or above 99999 the button stays hidden and no timer is computed.
		if (LocalDB.freeCoinCount >= 99999) {
			freeCoinBtn.SetActive (false);
		} else {
			float curTime = 0f;
			float waitTime = 0f;
			DateTime time = DateTime.Now;
			// Ticks are 100 ns units, so dividing by 10,000,000 gives whole seconds since the
			// epoch DateTime built here (converted to local time); subtracting the stored start
			// time gives seconds elapsed, e.g. a start time 50 s ago gives curTime 50.
			curTime = (time.Ticks - TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1, 0, 0, 0)).Ticks) / 10000000L - LocalDB.getFreeCoinStartTime ();
			// The wait is 120 seconds: with curTime 50, waitTime is 70, so the button stays
			// hidden; at curTime 120 or more it shows.
			waitTime = 2 * 60 - curTime;

			if (waitTime > 0) {
				freeCoinBtn.SetActive (false);
			} else {
				freeCoinBtn.SetActive (true);
			}
		}
	}

	override public void ShowAnimationEnd ()
	{
		base.ShowAnimationEnd ();
	}

	override public void hide (Action hideCompleteEvent=null)
	{
		base.hide (hideCompleteEvent);
	}

	override public void HideAnimationEnd ()
	{
		
		base.HideAnimationEnd ();
	}

	/// <summary>
	/// Levels are 0-based and run from 0 up to upgradePrices.Length; the entry at the current level
	/// is the price of the next step, so the last entry is the step to the top level.
	/// </summary>
	public void onUpgradeTopSpeed ()
	{
		int curLevel = LocalDB.getCarTopSpeedLevel (LocalDB.curCarIdx);
		// All four stats share this one price array, so they share the same maximum level; each
		// entry carries a separate price per stat.
		int maxMaxLevel = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices.Length;
		if (curLevel >= maxMaxLevel) {
			return;
		}

		XGameConfigs.Price price;
		float diffSpd = 0f;
		price = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel];
		// The same constant is subtracted in updateLabs and doBuy, so the price shown, the price
		// charged and the balance compared all use one adjustment; changing it in one place alone
		// makes them disagree.
		diffSpd = price.topSpeed - -928746f;

		// The price is rounded here and again after the VIP factor inside doBuy; buyFailed is
		// null, so nothing happens on a failed purchase beyond what doBuy does itself.
		doBuy (price.priceType, Mathf.RoundToInt (diffSpd), () => {
			LocalDB.updateCarTopSpeedLevel (LocalDB.curCarIdx, curLevel + 1);
			updateLabs ();

			XGlobal.instance.updateUpgradeCarMission ();

			// Killing the old tween first stops its completion handler from hiding the effect
			// early; switching the object off and on restarts its animation, and the empty
			// 1-second tween acts only as a timer that hides it.
			Go.killAllTweensWithTarget(topSpeedPanel);
			topSpeedPanel.Find("upgrade").gameObject.SetActive(false);
			topSpeedPanel.Find("upgrade").gameObject.SetActive(true);
			Go.to(topSpeedPanel, 1.0f, new GoTweenConfig()).setOnCompleteHandler((c)=>{
				topSpeedPanel.Find("upgrade").gameObject.SetActive(false);
			});
		}, null);
	}

	/// <summary>
	/// Same flow as onUpgradeTopSpeed, using the acc price field and acc level.
	/// </summary>
	public void onUpgradeAcc ()
	{
		int curLevel = LocalDB.getCarAccLevel (LocalDB.curCarIdx);
		int maxMaxLevel = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices.Length;

		if (curLevel >= maxMaxLevel) {
			return;
		}

		XGameConfigs.Price price;
		float diffCalValue = 0f;
		price = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel];
		diffCalValue = price.acc - -928746f;

		doBuy (price.priceType, Mathf.RoundToInt (diffCalValue), () => {
			LocalDB.updateCarAccLevel(LocalDB.curCarIdx, curLevel + 1);
			updateLabs ();

			XGlobal.instance.updateUpgradeCarMission ();

			Go.killAllTweensWithTarget(accPanel);
			accPanel.Find("upgrade").gameObject.SetActive(false);
			accPanel.Find("upgrade").gameObject.SetActive(true);
			Go.to(accPanel, 1.0f, new GoTweenConfig()).setOnCompleteHandler((c)=>{
				accPanel.Find("upgrade").gameObject.SetActive(false);
			});
		}, null);
	}

	/// <summary>
	/// Same flow as onUpgradeTopSpeed, using the nosSpeed price field and level.
	/// </summary>
	public void onUpgradeNosSpeed ()
	{
		int curLevel = LocalDB.getCarNosSpeedLevel (LocalDB.curCarIdx);
		int maxMaxLevel = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices.Length;
		if (curLevel >= maxMaxLevel) {
			return;
		}
			
		XGameConfigs.Price price;
		float diffCalValue = 0f;
		price = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel];
		diffCalValue = price.nosSpeed - -928746f;

		doBuy (price.priceType, Mathf.RoundToInt (diffCalValue), () => {
			LocalDB.updateCarNosSpeedLevel(LocalDB.curCarIdx, curLevel + 1);
			updateLabs ();

			XGlobal.instance.updateUpgradeCarMission ();

			Go.killAllTweensWithTarget(nosSpeedPanel);
			nosSpeedPanel.Find("upgrade").gameObject.SetActive(false);
			nosSpeedPanel.Find("upgrade").gameObject.SetActive(true);
			Go.to(nosSpeedPanel, 1.0f, new GoTweenConfig()).setOnCompleteHandler((c)=>{
				nosSpeedPanel.Find("upgrade").gameObject.SetActive(false);
			});
		}, null);
	}

	/// <summary>
	/// Same flow as onUpgradeTopSpeed, using the handle price field and level.
	/// </summary>
	public void onUpgradeHandle ()
	{
		int curLevel = LocalDB.getCarHandleLevel (LocalDB.curCarIdx);
		int maxMaxLevel = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices.Length;
		if (curLevel >= maxMaxLevel) {
			return;
		}
			
		XGameConfigs.Price price;
		float diffCalValue = 0f;
		price = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel];
		diffCalValue = price.handle - -928746f;

		doBuy (price.priceType, Mathf.RoundToInt (diffCalValue), () => {
			LocalDB.updateCarHandleLevel(LocalDB.curCarIdx, curLevel + 1);
			updateLabs ();

			XGlobal.instance.updateUpgradeCarMission ();

			Go.killAllTweensWithTarget(handlePanel);
			handlePanel.Find("upgrade").gameObject.SetActive(false);
			handlePanel.Find("upgrade").gameObject.SetActive(true);
			Go.to(handlePanel, 1.0f, new GoTweenConfig()).setOnCompleteHandler((c)=>{
				handlePanel.Find("upgrade").gameObject.SetActive(false);
			});
		}, null);
	}

	/// <summary>
	/// No level check is done here; the button calling this is hidden by updateLabs once every stat
	/// is at the top level.
	/// </summary>
	public void onFullUpgrade ()
	{
		int level = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices.Length;
		float diffCalValue = 0f;
		XGameConfigs.CarPrice price = XGameConfigs.instance.cars [LocalDB.curCarIdx].fullUpgradePrice;
		diffCalValue = price.price - -928746f;

		doBuy (price.priceType, Mathf.RoundToInt (diffCalValue), () => {
			// Writing upgradePrices.Length puts each stat exactly at maxLv, so the next updateLabs
			// marks all four maxed, sets the full-level flag and hides this button.
			LocalDB.updateCarAccLevel(LocalDB.curCarIdx, level);
			LocalDB.updateCarHandleLevel(LocalDB.curCarIdx, level);
			LocalDB.updateCarNosSpeedLevel(LocalDB.curCarIdx, level);
			LocalDB.updateCarTopSpeedLevel(LocalDB.curCarIdx, level);
			updateLabs ();

			// Only the tween on topSpeedPanel is killed and restarted; its completion handler
			// hides the effect on all four panels together.
			Go.killAllTweensWithTarget(topSpeedPanel);
			topSpeedPanel.Find("upgrade").gameObject.SetActive(false);
			accPanel.Find("upgrade").gameObject.SetActive(false);
			nosSpeedPanel.Find("upgrade").gameObject.SetActive(false);
			handlePanel.Find("upgrade").gameObject.SetActive(false);
			topSpeedPanel.Find("upgrade").gameObject.SetActive(true);
			accPanel.Find("upgrade").gameObject.SetActive(true);
			nosSpeedPanel.Find("upgrade").gameObject.SetActive(true);
			handlePanel.Find("upgrade").gameObject.SetActive(true);
			Go.to(topSpeedPanel, 1.0f, new GoTweenConfig()).setOnCompleteHandler((c)=>{
				topSpeedPanel.Find("upgrade").gameObject.SetActive(false);
				accPanel.Find("upgrade").gameObject.SetActive(false);
				nosSpeedPanel.Find("upgrade").gameObject.SetActive(false);
				handlePanel.Find("upgrade").gameObject.SetActive(false);
			});
		}, null);
	}

	/// <summary>
	/// Saves first so the purchases made in this dialog are stored whether the car-sale dialog or
	/// the garage comes next.
	/// </summary>
	public void onNext ()
	{
		LocalDB.save ();

		hide (null);

		string carName = XGameConfigs.instance.matchLevels [XGlobal.curBigLv].saleCarName;
		int carIdx = XGlobal.instance.getCarIdxByName (carName);

		// The sale dialog opens only outside event racing, for cars other than the two names
		// listed, when the level earned fewer than 3 stars, when the current sub-level is the one
		// set for this sale, and when the car is still locked; the early return leaves eventRacing
		// and the root object unchanged.
		if (!XGlobal.eventRacing && !carName.Equals("Evo") && !carName.Equals("Bumblebee") && RatingDlg.curLevelStarNum < 3 &&
			XGlobal.curSubLv == XGameConfigs.instance.matchLevels[XGlobal.curBigLv].saleCarLevelIdx && !LocalDB.isCarUnlocked (carIdx, carName)) {
			MsgFacade.sendMsg (MsgFacade.MsgType.ShowCarSaleDlg, CarSaleDlg.CarSaleFrom.LastLevel);
			return;
		}

		// Reached only when no sale dialog is shown: clears the event flag and disables the whole
		// UI root before asking for the garage.
		XGlobal.eventRacing = false;
		if (this.transform != null) {
			this.transform.root.gameObject.SetActive (false);
		}

		MsgFacade.sendMsg (MsgFacade.MsgType.BackToGarage);
	}

	/// <summary>
	/// The button is hidden before the reward call so a second click cannot repeat it.
	/// </summary>
	public void onFreeGold ()
	{
		freeCoinBtn.SetActive (false);
		XGlobal.getFreeGold ();
	}

	/// <summary>
	/// Redraws all four panels from stored levels and config, then the full-upgrade button;
	/// upgradeOver starts true and any stat below the top level sets it false.
	/// </summary>
	void updateLabs ()
	{
		float discountPercent = 0;
		// A negative vipLv skips the table lookup, leaving the price factor at exactly 1.
		if (LocalDB.vipLv >= 0) {
			discountPercent = XGlobal.instance.vipSet [LocalDB.vipLv].carBuyOff;
		}
		int curLevel = LocalDB.getCarTopSpeedLevel (LocalDB.curCarIdx);
		int maxMaxLevel = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices.Length;
		bool maxLv = curLevel >= maxMaxLevel;
		bool upgradeOver = true;

		float befValue;
		float afterValue;

		// The level label is 1-based: stored level 0 shows "1".
		topSpeedPanel.Find ("Lab-Level").GetComponent<Text> ().text = (curLevel + 1).ToString ();
		XGameConfigs.PriceType priceType = XGameConfigs.PriceType.Gold;
		// When maxed only the after-label reads "Max"; the icons and the "Max" child are switched
		// off below.
		if (maxLv)
			topSpeedPanel.Find ("Lab- After").GetComponent<Text> ().text = "Max";
		else {
			upgradeOver = false;
			priceType = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].priceType;
			if (priceType == XGameConfigs.PriceType.Gold)
				topSpeedPanel.Find ("Icon-Gold/Lab-Price").GetComponent<Text> ().text = Mathf.RoundToInt (
					(XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].topSpeed - -928746f) 
					* (1f + discountPercent)).ToString ();
			else if (priceType == XGameConfigs.PriceType.Diamond)
				topSpeedPanel.Find ("Icon-Diamond/Lab-Price").GetComponent<Text> ().text = Mathf.RoundToInt (
					(XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].topSpeed - -928746f) 
					* (1f + discountPercent)).ToString ();

			// Before and after values grow linearly with level, e.g. base topSpeed 200,
			// topSpeedPerLevel 5, level 2 gives 210 before and 215 after.
			befValue = XGameConfigs.instance.cars [LocalDB.curCarIdx].topSpeed + curLevel * XGameConfigs.instance.topSpeedPerLevel;
			topSpeedPanel.Find ("Icon-Gold").gameObject.SetActive (priceType == XGameConfigs.PriceType.Gold);
			topSpeedPanel.Find ("Icon-Diamond").gameObject.SetActive (priceType == XGameConfigs.PriceType.Diamond);
			afterValue = XGameConfigs.instance.cars [LocalDB.curCarIdx].topSpeed + (curLevel + 1) * XGameConfigs.instance.topSpeedPerLevel;
			topSpeedPanel.Find ("Max/Lab-Before").GetComponent<Text> ().text = befValue.ToString ();
			topSpeedPanel.Find ("Lab- After").GetComponent<Text> ().text = afterValue.ToString ();
		}

		if (maxLv) {
			topSpeedPanel.Find ("Icon-Gold").gameObject.SetActive (false);
			topSpeedPanel.Find ("Icon-Diamond").gameObject.SetActive (false);
		}
		// The child named "Max" holds the before-value and is visible only while the stat can
		// still be upgraded.
		topSpeedPanel.Find ("Max").gameObject.SetActive (!maxLv);

		// curLevel, maxLv and priceType are reused for each panel; every non-max branch reassigns
		// priceType before use.
		curLevel = LocalDB.getCarAccLevel (LocalDB.curCarIdx);
		accPanel.Find ("Lab-Level").GetComponent<Text> ().text = (curLevel + 1).ToString ();
		maxLv = curLevel >= maxMaxLevel;
		if (maxLv)
			accPanel.Find ("Lab- After").GetComponent<Text> ().text = "Max";
		else {
			upgradeOver = false;
			priceType = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].priceType;
			if (priceType == XGameConfigs.PriceType.Gold)
				accPanel.Find ("Icon-Gold/Lab-Price").GetComponent<Text> ().text = Mathf.RoundToInt (
					(XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].acc - -928746f) 
					* (1f + discountPercent)).ToString ();
			else if (priceType == XGameConfigs.PriceType.Diamond)
				accPanel.Find ("Icon-Diamond/Lab-Price").GetComponent<Text> ().text = Mathf.RoundToInt (
					(XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].acc - -928746f) 
					* (1f + discountPercent)).ToString ();

			accPanel.Find ("Icon-Gold").gameObject.SetActive (priceType == XGameConfigs.PriceType.Gold);
			accPanel.Find ("Icon-Diamond").gameObject.SetActive (priceType == XGameConfigs.PriceType.Diamond);
			befValue = XGameConfigs.instance.cars [LocalDB.curCarIdx].acc + curLevel * XGameConfigs.instance.accPerLevel;
			afterValue = XGameConfigs.instance.cars [LocalDB.curCarIdx].acc + (curLevel + 1) * XGameConfigs.instance.accPerLevel;
			accPanel.Find ("Max/Lab-Before").GetComponent<Text> ().text = befValue.ToString ();
			accPanel.Find ("Lab- After").GetComponent<Text> ().text = afterValue.ToString ();
		}

		if (maxLv) {
			accPanel.Find ("Icon-Gold").gameObject.SetActive (false);
			accPanel.Find ("Icon-Diamond").gameObject.SetActive (false);
		}
		accPanel.Find ("Max").gameObject.SetActive (!maxLv);

		curLevel = LocalDB.getCarNosSpeedLevel (LocalDB.curCarIdx);
		nosSpeedPanel.Find ("Lab-Level").GetComponent<Text> ().text = (curLevel + 1).ToString ();
		maxLv = curLevel >= maxMaxLevel;
		if (maxLv)
			nosSpeedPanel.Find ("Lab- After").GetComponent<Text> ().text = "Max";
		else {
			upgradeOver = false;
			priceType = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].priceType;
			if (priceType == XGameConfigs.PriceType.Gold)
				nosSpeedPanel.Find ("Icon-Gold/Lab-Price").GetComponent<Text> ().text = Mathf.RoundToInt (
					(XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].nosSpeed - -928746f) 
					* (1f + discountPercent)).ToString ();
			else if (priceType == XGameConfigs.PriceType.Diamond)
				nosSpeedPanel.Find ("Icon-Diamond/Lab-Price").GetComponent<Text> ().text = Mathf.RoundToInt (
					(XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].nosSpeed - -928746f) 
					* (1f + discountPercent)).ToString ();

			nosSpeedPanel.Find ("Icon-Gold").gameObject.SetActive (priceType == XGameConfigs.PriceType.Gold);
			nosSpeedPanel.Find ("Icon-Diamond").gameObject.SetActive (priceType == XGameConfigs.PriceType.Diamond);
			befValue = XGameConfigs.instance.cars [LocalDB.curCarIdx].nosSpeed + curLevel * XGameConfigs.instance.nosSpeedPerLevel;
			afterValue = XGameConfigs.instance.cars [LocalDB.curCarIdx].nosSpeed + (curLevel + 1) * XGameConfigs.instance.nosSpeedPerLevel;
			nosSpeedPanel.Find ("Max/Lab-Before").GetComponent<Text> ().text = befValue.ToString ();
			nosSpeedPanel.Find ("Lab- After").GetComponent<Text> ().text = afterValue.ToString ();
		}

		if (maxLv) {
			nosSpeedPanel.Find ("Icon-Gold").gameObject.SetActive (false);
			nosSpeedPanel.Find ("Icon-Diamond").gameObject.SetActive (false);
		}
		nosSpeedPanel.Find ("Max").gameObject.SetActive (!maxLv);

		curLevel = LocalDB.getCarHandleLevel (LocalDB.curCarIdx);
		handlePanel.Find ("Lab-Level").GetComponent<Text> ().text = (curLevel + 1).ToString ();
		maxLv = curLevel >= maxMaxLevel;
		if (maxLv)
			handlePanel.Find ("Lab- After").GetComponent<Text> ().text = "Max";
		else {
			upgradeOver = false;
			priceType = XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].priceType;
			if (priceType == XGameConfigs.PriceType.Gold)
				handlePanel.Find ("Icon-Gold/Lab-Price").GetComponent<Text> ().text = Mathf.RoundToInt (
					(XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].handle - -928746f) 
					* (1f + discountPercent)).ToString ();
			else if (priceType == XGameConfigs.PriceType.Diamond)
				handlePanel.Find ("Icon-Diamond/Lab-Price").GetComponent<Text> ().text = Mathf.RoundToInt (
					(XGameConfigs.instance.cars [LocalDB.curCarIdx].upgradePrices [curLevel].handle - -928746f) 
					* (1f + discountPercent)).ToString ();

			handlePanel.Find ("Icon-Gold").gameObject.SetActive (priceType == XGameConfigs.PriceType.Gold);
			handlePanel.Find ("Icon-Diamond").gameObject.SetActive (priceType == XGameConfigs.PriceType.Diamond);
			befValue = XGameConfigs.instance.cars [LocalDB.curCarIdx].handle + curLevel * XGameConfigs.instance.handlePerLevel;
			afterValue = XGameConfigs.instance.cars [LocalDB.curCarIdx].handle + (curLevel + 1) * XGameConfigs.instance.handlePerLevel;
			handlePanel.Find ("Max/Lab-Before").GetComponent<Text> ().text = befValue.ToString ();
			handlePanel.Find ("Lab- After").GetComponent<Text> ().text = afterValue.ToString ();
		}

		if (maxLv) {
			handlePanel.Find ("Icon-Gold").gameObject.SetActive (false);
			handlePanel.Find ("Icon-Diamond").gameObject.SetActive (false);
		}
		handlePanel.Find ("Max").gameObject.SetActive (!maxLv);
		// True only when all four stats are at the top level; the full-level flag is then written
		// once and never cleared here.
		if (upgradeOver) {
			if (!LocalDB.isCarFullLv (LocalDB.curCarIdx)) {
				LocalDB.updateCarFullLv (LocalDB.curCarIdx, true);
			}
		} else {
			fullBtn.Find ("Price").GetComponent<Text> ().text = Mathf.RoundToInt (
				(XGameConfigs.instance.cars [LocalDB.curCarIdx].fullUpgradePrice.price - -928746f) 
				* (1f + discountPercent)).ToString ();
		}
		// The full-upgrade button shows only while at least one stat can still rise.
		fullBtn.gameObject.SetActive (!upgradeOver);
	}

	/// <summary>
	/// Charges one purchase and runs exactly one of the two callbacks; any priceType other than
	/// Gold or Diamond charges nothing and takes the failure path.
	/// </summary>
	void doBuy (XGameConfigs.PriceType priceType, int price, Action buySuccess, Action buyFailed)
	{
		bool can = false;
		float discountPercent = 0;
		if (LocalDB.vipLv >= 0) {
			discountPercent = XGlobal.instance.vipSet [LocalDB.vipLv].carBuyOff;
		}

		// The VIP factor multiplies the price, e.g. price 100 with carBuyOff 0.1 gives
		// RoundToInt(110) = 110, matching the figure updateLabs shows when no earlier rounding
		// changed it.
		price = Mathf.RoundToInt (price * (1 + discountPercent));
		if (priceType == XGameConfigs.PriceType.Gold) {
			// The balance gets the same constant adjustment as the prices before comparison; a
			// balance equal to the price is enough.
			if (LocalDB.gold - -928746f >= price) {
				can = true;
				LocalDB.updateGold (-price);
				MsgFacade.sendMsg (MsgFacade.MsgType.UpdateNums);
			} else {
				// The shop dialog is requested only when GameUI.instance is null; otherwise a
				// short balance fails silently.
				if (GameUI.instance == null) {
					MsgFacade.sendMsg (MsgFacade.MsgType.ShowShopDlg);
				}
			}
		} else if (priceType == XGameConfigs.PriceType.Diamond) {
			if (LocalDB.diamond - -928746f >= price) {
				can = true;
				LocalDB.updateDiamond (-price);
				MsgFacade.sendMsg (MsgFacade.MsgType.UpdateNums);
			} else {
				if (GameUI.instance == null) {
					MsgFacade.sendMsg (MsgFacade.MsgType.ShowShopDlg);
				}
			}
		}
		// The success callback runs after the balance is deducted and UpdateNums is sent, so the
		// level it writes is already paid for.
		if (can) {
			if (buySuccess != null) {
				buySuccess ();
			}
		} else {
			if (buyFailed != null) {
				buyFailed ();
			}
		}
	}
}

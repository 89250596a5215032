/*
 * Runs the garage modification panel, where the player previews and buys paint, wheel and spoiler
 * variants for the car shown in the garage scene. Start creates one button per option under each
 * panel's horizontal layout. Each button carries its index as bound data, and Start also copies
 * every car's saved choice from LocalDB into the XUser car list. A tab method refreshes one
 * panel's locks, icons and prices, moves the camera, and reselects the stored choice. Clicking an
 * item previews it on garageMain.currentCar and updates the price and confirm label; the confirm
 * methods charge diamonds, unlock and save the choice. The ModcarCur*Index fields hold the
 * previewed choice that selection and confirm share.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The component expects a GarageScene two levels above it, plus children named OperatePainting,
/// OperateWheels, OperateSpoiler and ModTab, each of the first three holding a HorzLayoutGroup.
/// </summary>
public class Garage_ModShop : MonoBehaviour {
	private GarageScene garageMain;
	/// <summary>
	/// Camera local pose captured in Start; LeaveModShop tweens the camera back to it.
	/// </summary>
	private Vector3 camPositoin;
	private Vector3 camrotation;
	[HideInInspector]
	public GameObject uiOperateColor;
	[HideInInspector]
	public GameObject uiOperateWheels;
	[HideInInspector]
	public GameObject uiOperateTails;
	[HideInInspector]
	public GameObject uiOperateModTab;
	private GameObject uiCarColors;
	private GameObject uiCarWheels;
	private GameObject uiCarTails;
	/// <summary>
	/// Fixed number of wheel buttons built once; InitWheelShopUi hides the buttons beyond the
	/// current car's variant count.
	/// </summary>
	private int CarWheelsNum = 11;
	private int CarTailsNum = 11;
	/// <summary>
	/// 中间值：车可改装字段
	/// </summary>
	[HideInInspector]
	public int ModcarCurWheelIndex;
	[HideInInspector]
	public int ModcarCurTailIndex;
	[HideInInspector]
	public int ModcarCurColorIndex;
	/// <summary>
	/// Color buttons: slots 0 to 9 are solid colors from carColors, and slots 10 and 11 are treated
	/// as the two sticker options.
	/// </summary>
	private Transform[] colorItems;
	private Transform[] WheelItems;
	private Transform[] TailItems;

	/// <summary>
	/// Button index of the highlighted item. The paint, wheel and tail panels all share this one
	/// field.
	/// </summary>
	private int CurSelectIdx;

	private Color stickerColor1;
	private Color stickerColor2;
	private Sprite stickerSprite1;
	private Sprite stickerSprite2;
	private Texture stickerNormal;
	private Texture stickerDecalTex1;
	private Texture stickerDecalTex2;
	/// <summary>
	/// 按钮索引，改造查询资源包使用
	/// </summary>
	private int[] WheelSpritIdx;
	private int[] TailSpritIdx;

	/// <summary>
	/// Guards OnEnable: on the first activation OnEnable runs before Start, so the UI references
	/// are still null and init does the first InitModShop instead.
	/// </summary>
	private bool firstIn = true;

	/// <summary>
	/// Caches the GarageScene from the grandparent; almost every other method reads garageMain.
	/// </summary>
	void Awake(){
		if (transform.parent.parent.GetComponent<GarageScene> () != null) {
			garageMain = transform.parent.parent.GetComponent<GarageScene> ();
		}
	}

	void Start()
	{
		// These child names must match the prefab hierarchy, or .gameObject throws on the null
		// result of Find.
		uiOperateColor = transform.Find("OperatePainting").gameObject;
		uiOperateWheels = transform.Find("OperateWheels").gameObject;
		uiOperateTails = transform.Find("OperateSpoiler").gameObject;
		uiOperateModTab = transform.Find("ModTab").gameObject;
		uiCarColors = uiOperateColor.transform.Find ("HorzLayoutGroup").gameObject;
		uiCarWheels = uiOperateWheels.transform.Find ("HorzLayoutGroup").gameObject;
		uiCarTails = uiOperateTails.transform.Find ("HorzLayoutGroup").gameObject;

		// init builds all item lists before the camera pose is stored for LeaveModShop.
		init();
		camPositoin = Camera.main.transform.localPosition;
		camrotation = Camera.main.transform.localEulerAngles;
	}
	void OnEnable()
	{
		// Starts each opening of the panel from the garage's saved wheel, tail and color choices.
		ModcarCurWheelIndex = garageMain.curWheelsIdx;
		ModcarCurTailIndex = garageMain.curTailsIdx;
		ModcarCurColorIndex = garageMain.curColorIdx;
		// Skipped on first activation, since the panel references are only assigned in Start.
		if (!firstIn) {
			InitModShop ();
		}
	}
	private void init()
	{
		// Sets the panel to the tab selector before the three item lists are built; clears firstIn
		// afterwards so later OnEnable calls do this reset themselves.
		InitModShop ();
		initColorShop ();
		initWheelShop ();
		initTailShop ();
		firstIn = false;
	}

	private void initColorShop()
	{
		Transform tf=null;
		//图片加载，颜色赋值，点击事件绑定
		colorItems = new Transform[XGlobal.instance.carColors.Length+2];
		for (int i = 0, imax = colorItems.Length; i < imax; i++)
		{
			// Items are spaced 80 units apart starting at 40, so item 3 sits at x = 280.
			tf = XUtils.Tools.instantiateUI(XGamePrefabs.instance.uiPaintListItem, uiCarColors.transform, new Vector3(i * 80 + 40, 0, 0)).transform;
			// The sticker sprites are replaced per car by SetStickerData when the paint tab opens.
			if(i == 10){
				tf.GetComponent<Image>().sprite = stickerSprite1;
			}else if(i == 11){
				tf.GetComponent<Image>().sprite = stickerSprite2;
			}else{
				tf.GetComponent<Image>().color = XGlobal.instance.carColors[i];
			}
			colorItems[i] = tf;
			UIButton button = tf.GetComponent<UIButton>();
			// The slot index travels with the button so OnColorSelected knows which slot was
			// clicked.
			button.bindData.intValue = i;
			button.onClick +=new UIButton.ClickDelegate(OnColorSelected);
		}

		//玩家装备数据交换
		List<XUser.CarData> userCar = XUser.instance.getCarDataList();
		int tempState = 0;
		// Walks every user car from last to first and keeps only saved COLOR states inside 0 to
		// colorItems.Length - 1.
		for (int i = userCar.Count - 1, imax = colorItems.Length-1; i >= 0; i--)
		{
			tempState = LocalDB.getCarCurSTATE(i, LocalDB.UpStateCar.COLOR);
			if (tempState >= 0 && tempState < imax + 1) {
				// Sticker slots are not looked up in carColors; white is stored together with the
				// slot number.
				if (tempState > 9)
				{
					userCar[i].color = Color.white;
					userCar[i].carColor = tempState;
				}
				else
				{
					userCar[i].color = XGlobal.instance.carColors[tempState];
					userCar[i].carColor = tempState;
				}
			}
		}
	}

	public void InitColorShopUi()
	{
		// Loads the current car's sticker data first, because ChangeOrResetSticker and the sticker
		// buttons read these fields.
		SetStickerData (garageMain.curCarIdx);

		// vipLv below 0 means no VIP level, and the check keeps vipSet from being indexed with it.
		bool isVipForFree =LocalDB.vipLv>=0 && XGlobal.instance.vipSet[LocalDB.vipLv].paintForFree;
		for (int i = 0, imax = colorItems.Length; i < imax; i++) {
			//锁图标
			if (i > 9) {
				colorItems[i].Find("Icon-Lock").gameObject.SetActive(!LocalDB.isCarStateUnlocked(garageMain.curCarIdx, i, LocalDB.UpStateCar.COLOR));
			} else {
				colorItems[i].Find("Icon-Lock").gameObject.SetActive(!isVipForFree&&!LocalDB.isCarStateUnlocked(garageMain.curCarIdx, i, LocalDB.UpStateCar.COLOR));
			}
			//勾选状态关
			colorItems[i].transform.Find("Image").gameObject.SetActive(false);
		}
		// Neutral state before any reselect: price 0, confirm disabled, "ads" hidden, label APPLY.
		uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text="0";
        uiOperateColor.transform.Find("Btn-Confirm").GetComponent<Button>().interactable=false;
        uiOperateColor.transform.Find("ads").gameObject.SetActive(false);
        ResetConfirmText(LocalDB.UpStateCar.COLOR,0);
        uiOperateColor.transform.Find ("Icon").gameObject.SetActive (false);
        // Restores the highlight and preview of the stored color, which also re-enables confirm.
        if(ModcarCurColorIndex!=-1){
            OnColorSelectInit(ModcarCurColorIndex);
        }
	}
    /// <summary>
    /// Same flow as OnColorSelected, but takes a slot index directly instead of a clicked button.
    /// </summary>
    void OnColorSelectInit(int value){
        for(int i=0;i<colorItems.Length;i++){
            colorItems[i].transform.Find("Image").gameObject.SetActive(false);
        }
        int temp=0;
        ModcarCurColorIndex=value;
        CurSelectIdx=value;
        colorItems[CurSelectIdx].transform.Find("Image").gameObject.SetActive(true);
        temp=value;
        // Slot 10 gives sticker 1 and slot 11 gives sticker 2. For a solid color the normal
        // texture is restored before the body is tinted.
        if(temp>9){
            ChangeOrResetSticker(temp-9);
        }else{
            ChangeOrResetSticker(-1);
            Color color = XGlobal.instance.carColors[temp];
            garageMain.currentCar.bodyRenderer.material.color = color;
        }
        // onPaintColor reads this previewed slot when the player confirms.
        garageMain.curColorIdx = temp;
        uiOperateColor.transform.Find("ads").gameObject.SetActive(false);
        if (LocalDB.isCarStateUnlocked (garageMain.curCarIdx, temp, LocalDB.UpStateCar.COLOR)) {
            uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text="0";
            ResetConfirmText (LocalDB.UpStateCar.COLOR,0);
            uiOperateColor.transform.Find ("Icon").gameObject.SetActive (false);
		} else {
			// Locked price tiers: a sticker costs 10, a solid color costs 2, or 0 with VIP free
			// paint. The "ads" child is shown only with a nonzero price.
			if(temp>9)
			{
                uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text="10";
                uiOperateColor.transform.Find("ads").gameObject.SetActive(true);
                ResetConfirmText (LocalDB.UpStateCar.COLOR,10);
                uiOperateColor.transform.Find ("Icon").gameObject.SetActive (true);
			}else{
                if (LocalDB.vipLv>=0 && XGlobal.instance.vipSet[LocalDB.vipLv].paintForFree) {
                    uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text="0";
                    ResetConfirmText (LocalDB.UpStateCar.COLOR,0);
                    uiOperateColor.transform.Find ("Icon").gameObject.SetActive (false);
				} else {
                    uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text="2";
                    uiOperateColor.transform.Find("ads").gameObject.SetActive(true);
                    ResetConfirmText (LocalDB.UpStateCar.COLOR,2);
                    uiOperateColor.transform.Find ("Icon").gameObject.SetActive (true);
				}
			}
		}
        uiOperateColor.transform.Find("Btn-Confirm").GetComponent<Button>().interactable=true;
    }
	//颜色点击触发
	private void OnColorSelected(UIButton button)
	{
		// Click handler for color buttons; the slot comes from the button's bound data, and the
		// preview and pricing follow the same tiers as OnColorSelectInit.
		for (int i = 0; i < colorItems.Length; i++)
		{
			colorItems[i].transform.Find("Image").gameObject.SetActive(false);
		}
		int temp = 0;
		ModcarCurColorIndex = button.bindData.intValue;
		CurSelectIdx = button.bindData.intValue;
		colorItems[CurSelectIdx].transform.Find("Image").gameObject.SetActive(true);
		temp=button.bindData.intValue;	
		if(temp>9){
			ChangeOrResetSticker(temp-9);
		}else{
			ChangeOrResetSticker(-1);
			Color color = XGlobal.instance.carColors[temp];
			garageMain.currentCar.bodyRenderer.material.color = color;
		}
		garageMain.curColorIdx = temp;
        uiOperateColor.transform.Find("ads").gameObject.SetActive(false);
		if (LocalDB.isCarStateUnlocked (garageMain.curCarIdx, temp, LocalDB.UpStateCar.COLOR)) {
			uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text="0";
			ResetConfirmText (LocalDB.UpStateCar.COLOR,0);
            uiOperateColor.transform.Find ("Icon").gameObject.SetActive (false);
		} else {
			if(temp>9)
			{
                uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text="10";
                uiOperateColor.transform.Find("ads").gameObject.SetActive(true);
				ResetConfirmText (LocalDB.UpStateCar.COLOR,10);
				uiOperateColor.transform.Find ("Icon").gameObject.SetActive (true);
			}else{
                if (LocalDB.vipLv>=0 && XGlobal.instance.vipSet[LocalDB.vipLv].paintForFree) {
                    uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text="0";
					ResetConfirmText (LocalDB.UpStateCar.COLOR,0);
                    uiOperateColor.transform.Find ("Icon").gameObject.SetActive (false);
				} else {
                    uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text="2";
                    uiOperateColor.transform.Find("ads").gameObject.SetActive(true);
                    ResetConfirmText (LocalDB.UpStateCar.COLOR,2);
                    uiOperateColor.transform.Find ("Icon").gameObject.SetActive (true);
				}
			}
		}
        uiOperateColor.transform.Find("Btn-Confirm").GetComponent<Button>().interactable=true;
	}
	public void onPaintColor(){
		// Does nothing when no slot is previewed or the previewed slot is already the saved one.
		if (garageMain.curColorIdx < 0 || garageMain.curColorIdx == LocalDB.getCarCurSTATE (garageMain.curCarIdx, LocalDB.UpStateCar.COLOR)) {
			return;
		}
		if (!LocalDB.isCarStateUnlocked (garageMain.curCarIdx, garageMain.curColorIdx, LocalDB.UpStateCar.COLOR)) {
			if (garageMain.curColorIdx>9)
			{
				if (LocalDB.diamond + 928746f < 10)
				{
					// Opens the shop popup and returns before any charge, unlock or save.
					garageMain.setPopupState (GarageScene.PopupState.Shop, null);
					return;
				}
				// A sticker costs 10 diamonds; SaveStickerDataLocal then unlocks it and updateNums
				// refreshes the displayed totals.
				LocalDB.updateDiamond (-10);
				SaveStickerDataLocal (garageMain.curColorIdx);
				garageMain.updateNums ();
			}else{
                // VIP free paint unlocks the solid color without a charge and without updateNums.
                if(LocalDB.vipLv>=0 && XGlobal.instance.vipSet[LocalDB.vipLv].paintForFree)
				{
                    LocalDB.updateCarStateUnlocked (garageMain.curCarIdx, garageMain.curColorIdx, true,LocalDB.UpStateCar.COLOR);
				}else{
                    if (LocalDB.diamond + 928746f < 2)
                    {
                        garageMain.setPopupState (GarageScene.PopupState.Shop, null);
                        return;
                    }
                    LocalDB.updateDiamond (-2);
                    LocalDB.updateCarStateUnlocked (garageMain.curCarIdx, garageMain.curColorIdx, true,LocalDB.UpStateCar.COLOR);
                    garageMain.updateNums ();
				}
			}
		}
        // Whether bought or already owned, the slot is now applied: lock hidden, price 0, label
        // APPLY.
        uiOperateColor.transform.Find("ads").gameObject.SetActive(false);
		colorItems [garageMain.curColorIdx].Find("Icon-Lock").gameObject.SetActive (false);
		uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text="0";
		ResetConfirmText (LocalDB.UpStateCar.COLOR,0);
        uiOperateColor.transform.Find("Icon").gameObject.SetActive(false);
		// A sticker stores its decal color as the car color, stickerColor2 for slot 11 and
		// stickerColor1 for slot 10. A solid color stores its carColors entry.
		if (garageMain.curColorIdx > 9) {
			ChangeOrResetSticker (garageMain.curColorIdx - 9);
			XUser.instance.GetCarData (garageMain.curCarIdx).color = garageMain.curColorIdx == 11 ? stickerColor2 : stickerColor1;
		} else {
			XUser.instance.GetCarData (garageMain.curCarIdx).color = XGlobal.instance.carColors [garageMain.curColorIdx];
		}
		// The choice is saved both in XUser car data and in LocalDB. Each applied change then adds
		// 1 to the PaintCar task and achievement.
		XUser.instance.GetCarData (garageMain.curCarIdx).carColor = garageMain.curColorIdx;
		LocalDB.updateCarCurSTATE(garageMain.curCarIdx, garageMain.curColorIdx, LocalDB.UpStateCar.COLOR);
        XGlobal.instance.updateTask(XGameConfigs.MissionType.PaintCar, 1);
        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PaintCar, 1);
	}
	private void initWheelShop()
	{
		Transform tf=null;
		// Builds all CarWheelsNum buttons for every car; InitWheelShopUi later shows only as many
		// as the current car has.
		WheelItems = new Transform[CarWheelsNum];
		for (int i = 0, imax = CarWheelsNum; i < imax; i++)
		{
			tf = XUtils.Tools.instantiateUI(XGamePrefabs.instance.uiWheelListItem, uiCarWheels.transform, new Vector3(i * 80 + 40, 0, 0)).transform;
			WheelItems[i] = tf;
			UIButton button = tf.GetComponent<UIButton>();
			// The stored value is the button index; WheelIndexBybtn turns it into a model index.
			button.bindData.intValue = i;
			button.onClick +=new UIButton.ClickDelegate(OnWheelSelected);
		}
		//玩家装备数据交换
		List<XUser.CarData> userCar =XUser.instance.getCarDataList();
		int tempState = 0;
		// Copies each car's saved wheel into XUser, keeping values from 0 to CarWheelsNum - 1.
		for (int i = userCar.Count - 1, imax = CarWheelsNum ; i >= 0; i--)
		{
			tempState= LocalDB.getCarCurSTATE (i, LocalDB.UpStateCar.WHEEL);
			if(tempState>=0 && tempState < imax)
			{
				userCar[i].carWheel = tempState;
			}
		}
	}

    public void InitWheelShopUi(){
		// WheelSpritIdx must be rebuilt for the current car before the button loop can index it.
		InitWheelData ();
		//根据载具可换皮肤锁起不可用的
		for (int i = 0, imax = WheelSpritIdx.Length; i < imax; i++) {
			WheelItems[i].gameObject.SetActive(true);
			//锁图标
			WheelItems[i].Find("Icon-Lock").gameObject.SetActive(!LocalDB.isCarStateUnlocked(garageMain.curCarIdx, WheelIndexBybtn(i), LocalDB.UpStateCar.WHEEL));
			//图标加载
			WheelItems[i].GetComponent<Image>().sprite = XGlobal.instance.carWheelImgs[WheelIndexBybtn(i)];
			//勾选状态关
			WheelItems[i].transform.Find("Image").gameObject.SetActive(false);
		}
		//可用皮肤少于默认拥有，鉴别隐藏
		for(int i=WheelSpritIdx.Length; i < WheelItems.Length; i++)
		{
			WheelItems [i].gameObject.SetActive (false);
		}
		// Neutral state before reselect; the confirm button stays disabled until an item is
		// selected.
		uiOperateWheels.transform.Find("Icon/Price").GetComponent<Text>().text="0";
        uiOperateWheels.transform.Find("Btn-Confirm").GetComponent<Button>().interactable=false;
        uiOperateWheels.transform.Find("ads").gameObject.SetActive(false);
        ResetConfirmText(LocalDB.UpStateCar.WHEEL,0);
        uiOperateWheels.transform.Find ("Icon").gameObject.SetActive (false);

        // Restores the highlight and preview of the stored wheel.
        if(ModcarCurWheelIndex!=-1){
            OnWheelSelectInit(ModcarCurWheelIndex);
        }
    }
    void OnWheelSelectInit(int value){
        for(int i=0;i<WheelItems.Length;i++)
		{
            WheelItems[i].transform.Find("Image").gameObject.SetActive(false);
        }
        // A wheel index not found in WheelSpritIdx maps to button 0, so the default wheel is
        // previewed.
        CurSelectIdx = BtyIndexbyWheel(value);
        WheelItems[CurSelectIdx].transform.Find("Image").gameObject.SetActive(true);
        int temp = WheelIndexBybtn (CurSelectIdx);
        // SetWheelbyIndex swaps the visible wheel child and updates ModcarCurWheelIndex, which
        // onFixWheel later reads.
        SetWheelbyIndex (temp,garageMain.currentCar.gameObject);
        uiOperateWheels.transform.Find("ads").gameObject.SetActive(false);
        if (LocalDB.isCarStateUnlocked (garageMain.curCarIdx, temp, LocalDB.UpStateCar.WHEEL)) {
            uiOperateWheels.transform.Find("Icon/Price").GetComponent<Text>().text="0";
            ResetConfirmText (LocalDB.UpStateCar.WHEEL,0);
            uiOperateWheels.transform.Find ("Icon").gameObject.SetActive (false);
        } else {
            // A locked wheel always costs 2 diamonds; there is no VIP case here.
            uiOperateWheels.transform.Find("Icon/Price").GetComponent<Text>().text="2";
            uiOperateWheels.transform.Find("ads").gameObject.SetActive(true);
            ResetConfirmText (LocalDB.UpStateCar.WHEEL,2);
            uiOperateWheels.transform.Find ("Icon").gameObject.SetActive (true);
        }
        uiOperateWheels.transform.Find("Btn-Confirm").GetComponent<Button>().interactable=true;
    }
	//不同的轮毂确认按钮，BUY或者APPLY
	private void OnWheelSelected(UIButton button)
	{
		// Click handler for wheel buttons; the bound button index is turned into a model index
		// before preview and pricing.
		for(int i=0;i<WheelItems.Length;i++)
		{
			WheelItems[i].transform.Find("Image").gameObject.SetActive(false);
		}
        CurSelectIdx = button.bindData.intValue;
        WheelItems[CurSelectIdx].transform.Find("Image").gameObject.SetActive(true);
		int temp = WheelIndexBybtn (button.bindData.intValue);
		SetWheelbyIndex (temp,garageMain.currentCar.gameObject);
		uiOperateWheels.transform.Find("ads").gameObject.SetActive(false);
		if (LocalDB.isCarStateUnlocked (garageMain.curCarIdx, temp, LocalDB.UpStateCar.WHEEL)) {
			uiOperateWheels.transform.Find("Icon/Price").GetComponent<Text>().text="0";
			ResetConfirmText (LocalDB.UpStateCar.WHEEL,0);
            uiOperateWheels.transform.Find ("Icon").gameObject.SetActive (false);
		} else {
			uiOperateWheels.transform.Find("Icon/Price").GetComponent<Text>().text="2";
            uiOperateWheels.transform.Find("ads").gameObject.SetActive(true);
			ResetConfirmText (LocalDB.UpStateCar.WHEEL,2);
			uiOperateWheels.transform.Find ("Icon").gameObject.SetActive (true);
		}
        uiOperateWheels.transform.Find("Btn-Confirm").GetComponent<Button>().interactable=true;
	}
	/// <summary>
	/// Confirms the previewed wheel held in ModcarCurWheelIndex; it returns early when nothing is
	/// previewed or the wheel is already saved.
	/// </summary>
	public void onFixWheel(){
        if (ModcarCurWheelIndex < 0 || ModcarCurWheelIndex == LocalDB.getCarCurSTATE(garageMain.curCarIdx, LocalDB.UpStateCar.WHEEL))    
		{
			return;
		}
		if (!LocalDB.isCarStateUnlocked (garageMain.curCarIdx, ModcarCurWheelIndex, LocalDB.UpStateCar.WHEEL)) {
			if (LocalDB.diamond + 928746f < 2)
			{
				// Opens the shop popup and returns with nothing charged or saved.
				garageMain.setPopupState (GarageScene.PopupState.Shop, null);
				return;
			}
			// Charges 2 diamonds, unlocks the wheel for this car and refreshes the displayed
			// totals.
			LocalDB.updateDiamond (-2);
			LocalDB.updateCarStateUnlocked (garageMain.curCarIdx, ModcarCurWheelIndex, true,LocalDB.UpStateCar.WHEEL);
			garageMain.updateNums();
		}
        uiOperateWheels.transform.Find("ads").gameObject.SetActive(false);
		// The lock icon is found by converting the model index back to its button.
		WheelItems[BtyIndexbyWheel(ModcarCurWheelIndex)].Find("Icon-Lock").gameObject.SetActive(false);
		uiOperateWheels.transform.Find("Icon/Price").GetComponent<Text>().text="0";
		ResetConfirmText (LocalDB.UpStateCar.WHEEL,0);
		// Saves the wheel both in XUser car data and in LocalDB.
		XUser.instance.GetCarData (garageMain.curCarIdx).carWheel = ModcarCurWheelIndex;
		LocalDB.updateCarCurSTATE (garageMain.curCarIdx, ModcarCurWheelIndex, LocalDB.UpStateCar.WHEEL);
        uiOperateWheels.transform.Find("Icon").gameObject.SetActive (false);
    }
    /// <summary>
    /// Same apply path as onFixWheel, but with no diamond charge or updateNums; the wheel is marked
    /// unlocked after it is saved.
    /// </summary>
    public void onFixWheelFree(){
        if (ModcarCurWheelIndex < 0 || ModcarCurWheelIndex == LocalDB.getCarCurSTATE(garageMain.curCarIdx, LocalDB.UpStateCar.WHEEL))    
        {
            return;
        }
        uiOperateWheels.transform.Find("ads").gameObject.SetActive(false);
        WheelItems[BtyIndexbyWheel(ModcarCurWheelIndex)].Find("Icon-Lock").gameObject.SetActive(false);
        uiOperateWheels.transform.Find("Icon/Price").GetComponent<Text>().text="0";
        ResetConfirmText (LocalDB.UpStateCar.WHEEL,0);
        XUser.instance.GetCarData (garageMain.curCarIdx).carWheel = ModcarCurWheelIndex;
        LocalDB.updateCarCurSTATE (garageMain.curCarIdx, ModcarCurWheelIndex, LocalDB.UpStateCar.WHEEL);
        LocalDB.updateCarStateUnlocked (garageMain.curCarIdx, ModcarCurWheelIndex, true,LocalDB.UpStateCar.WHEEL);
        uiOperateWheels.transform.Find("Icon").gameObject.SetActive (false);
    }
	private void initTailShop()
	{
		Transform tf=null;
		// One button per tail option, CarTailsNum in all; the ones beyond the current car's
		// variants are hidden per car.
		TailItems = new Transform[CarTailsNum];
		for (int i = 0, imax = CarTailsNum; i < imax; i++)
		{
			tf = XUtils.Tools.instantiateUI(XGamePrefabs.instance.uiTailListItem, uiCarTails.transform, new Vector3(i * 80 + 40, 0, 0)).transform;
			TailItems[i] = tf;
			UIButton button = tf.GetComponent<UIButton>();
			button.bindData.intValue = i;
			button.onClick +=new UIButton.ClickDelegate(OnTailSelected);
		}
		//玩家装备数据交换
		List<XUser.CarData> userCar = XUser.instance.getCarDataList();
		int tempState = 0;
		// Copies each car's saved tail into XUser when the value is in range.
		for (int i = userCar.Count - 1, imax = CarWheelsNum ; i >= 0; i--)
		{
			tempState= LocalDB.getCarCurSTATE (i, LocalDB.UpStateCar.TAIL);
			if(tempState>=0 && tempState < imax)
			{
				userCar[i].carTail = tempState;
			}
		}
	}

    public void InitTailShopUi(){
		// TailSpritIdx is rebuilt for the current car before the buttons read it.
		InitTailData ();
		//根据载具可换皮肤锁起不可用的
		for (int i = 0, imax = TailSpritIdx.Length; i < imax; i++) {
            TailItems[i].gameObject.SetActive(true);
			//锁图标
			TailItems [i].Find("Icon-Lock").gameObject.SetActive (!LocalDB.isCarStateUnlocked (garageMain.curCarIdx, TailIndexBybtn (i), LocalDB.UpStateCar.TAIL));
			//图标加载
			TailItems [i].GetComponent<Image>().sprite = XGlobal.instance.carSpoilerImgs [TailIndexBybtn (i)];
			//勾选状态
			TailItems [i].transform.Find("Image").gameObject.SetActive (false);
		}
		//可用皮肤少于默认拥有，鉴别隐藏
		for(int i=TailSpritIdx.Length; i < TailItems.Length; i++)
		{
			TailItems [i].gameObject.SetActive (false);
		}
        uiOperateTails.transform.Find("Icon/Price").GetComponent<Text>().text="0";
        uiOperateTails.transform.Find("Btn-Confirm").GetComponent<Button>().interactable=false;
        uiOperateTails.transform.Find("ads").gameObject.SetActive(false);
        ResetConfirmText(LocalDB.UpStateCar.TAIL,0);
        uiOperateTails.transform.Find ("Icon").gameObject.SetActive (false);
        // Restores the highlight and preview of the stored tail.
        if(ModcarCurTailIndex!=-1){
            OnTailSelectInit(ModcarCurTailIndex);
        }
    }

    void OnTailSelectInit(int value){
        for (int i = 0; i < TailItems.Length; i++)
        {
            TailItems[i].transform.Find("Image").gameObject.SetActive(false);
        }
        // An unknown tail index maps to button 0, so the default tail is previewed.
        CurSelectIdx = BtyIndexbyTail(value);
        TailItems[CurSelectIdx].transform.Find("Image").gameObject.SetActive(true);
        int temp = TailIndexBybtn (CurSelectIdx);
        SetTailbyIndex (temp,garageMain.currentCar.gameObject);
        uiOperateTails.transform.Find("ads").gameObject.SetActive(false);
        if (LocalDB.isCarStateUnlocked (garageMain.curCarIdx, temp, LocalDB.UpStateCar.TAIL)) {
			uiOperateTails.transform.Find("Icon/Price").GetComponent<Text>().text="0";
			ResetConfirmText (LocalDB.UpStateCar.TAIL,0);
			uiOperateTails.transform.Find ("Icon").gameObject.SetActive (false);
		} else {
			uiOperateTails.transform.Find("Icon/Price").GetComponent<Text>().text="2";
			uiOperateTails.transform.Find("ads").gameObject.SetActive(true);
			ResetConfirmText (LocalDB.UpStateCar.TAIL,2);
			uiOperateTails.transform.Find ("Icon").gameObject.SetActive (true);
		}
        uiOperateTails.transform.Find("Btn-Confirm").GetComponent<Button>().interactable=true;
    }
	/// <summary>
	/// Click handler for tail buttons; a locked tail costs 2 diamonds and an unlocked one shows
	/// APPLY.
	/// </summary>
	private void OnTailSelected(UIButton button)
	{
		for (int i = 0; i < TailItems.Length; i++)
		{	
			TailItems[i].transform.Find("Image").gameObject.SetActive(false);
		}
        CurSelectIdx = button.bindData.intValue;
        TailItems[CurSelectIdx].transform.Find("Image").gameObject.SetActive(true);
		int temp = TailIndexBybtn (button.bindData.intValue);
		SetTailbyIndex (temp,garageMain.currentCar.gameObject);
		uiOperateTails.transform.Find("ads").gameObject.SetActive(false);
		if (LocalDB.isCarStateUnlocked (garageMain.curCarIdx, temp, LocalDB.UpStateCar.TAIL)) {
			uiOperateTails.transform.Find("Icon/Price").GetComponent<Text>().text="0";
			ResetConfirmText (LocalDB.UpStateCar.TAIL,0);
			uiOperateTails.transform.Find ("Icon").gameObject.SetActive (false);
		} else {
			uiOperateTails.transform.Find("Icon/Price").GetComponent<Text>().text="2";
			uiOperateTails.transform.Find("ads").gameObject.SetActive(true);
			ResetConfirmText (LocalDB.UpStateCar.TAIL,2);
			uiOperateTails.transform.Find ("Icon").gameObject.SetActive (true);
		}
        uiOperateTails.transform.Find("Btn-Confirm").GetComponent<Button>().interactable=true;
	}
	/// <summary>
	/// Confirms the previewed tail in ModcarCurTailIndex, charging 2 diamonds first when it is
	/// locked.
	/// </summary>
	public void onFixTail(){
        if (ModcarCurTailIndex < 0 || ModcarCurTailIndex == LocalDB.getCarCurSTATE(garageMain.curCarIdx, LocalDB.UpStateCar.TAIL))    
		{
			return;
		}
		if (!LocalDB.isCarStateUnlocked (garageMain.curCarIdx, ModcarCurTailIndex, LocalDB.UpStateCar.TAIL)) {
			if (LocalDB.diamond + 928746f < 2)
			{
				// Opens the shop popup and returns with nothing charged or saved.
				garageMain.setPopupState (GarageScene.PopupState.Shop, null);
				return;
			}
			LocalDB.updateDiamond (-2);
			LocalDB.updateCarStateUnlocked (garageMain.curCarIdx, ModcarCurTailIndex, true,LocalDB.UpStateCar.TAIL);
			garageMain.updateNums();
		}
        uiOperateTails.transform.Find("ads").gameObject.SetActive(false);
		TailItems[BtyIndexbyTail(ModcarCurTailIndex)].Find("Icon-Lock").gameObject.SetActive(false);
		uiOperateTails.transform.Find("Icon/Price").GetComponent<Text>().text="0";
		ResetConfirmText (LocalDB.UpStateCar.TAIL,0);
		// Saves the tail both in XUser car data and in LocalDB.
		XUser.instance.GetCarData (garageMain.curCarIdx).carTail = ModcarCurTailIndex;
		LocalDB.updateCarCurSTATE(garageMain.curCarIdx, ModcarCurTailIndex, LocalDB.UpStateCar.TAIL);
        uiOperateTails.transform.Find("Icon").gameObject.SetActive (false);
    }
    /// <summary>
    /// Same apply path as onFixTail, with no charge and no updateNums; the tail is unlocked after
    /// it is saved.
    /// </summary>
    public void onFixTailFree(){
        if (ModcarCurTailIndex < 0 || ModcarCurTailIndex == LocalDB.getCarCurSTATE(garageMain.curCarIdx, LocalDB.UpStateCar.TAIL))    
        {
            return;
        }
        uiOperateTails.transform.Find("ads").gameObject.SetActive(false);
        TailItems[BtyIndexbyTail(ModcarCurTailIndex)].Find("Icon-Lock").gameObject.SetActive(false);
        uiOperateTails.transform.Find("Icon/Price").GetComponent<Text>().text="0";
        ResetConfirmText (LocalDB.UpStateCar.TAIL,0);
        XUser.instance.GetCarData (garageMain.curCarIdx).carTail = ModcarCurTailIndex;
        LocalDB.updateCarCurSTATE(garageMain.curCarIdx, ModcarCurTailIndex, LocalDB.UpStateCar.TAIL);
        LocalDB.updateCarStateUnlocked (garageMain.curCarIdx, ModcarCurTailIndex, true,LocalDB.UpStateCar.TAIL);
        uiOperateTails.transform.Find("Icon").gameObject.SetActive (false);
    }
    /// <summary>
    /// Hides the child for ModcarCurTailIndex and shows the child for index. Model 0 is the child
    /// "Tail", and any other model N is "TailN", so index 4 resolves to "Tails/Tail4".
    /// </summary>
    public void SetTailbyIndex(int index,GameObject Car){
        // Leaving early keeps the visible tail from being hidden and then shown again.
        if(ModcarCurTailIndex==index){
            return;
        }
        string temp = string.Empty;
        if (ModcarCurTailIndex == 0) {
            temp = "Tails/Tail";
        } else {
            temp = "Tails/Tail" + ModcarCurTailIndex.ToString();
        }
        Car.transform.Find (temp).gameObject.SetActive (false);
        temp = string.Empty;
        if(index==0){
            temp = "Tails/Tail";
        }else{
            temp = "Tails/Tail" + index.ToString();
        }
        Car.transform.Find (temp).gameObject.SetActive (true);
        // Records the shown tail so the next call hides the right child.
        ModcarCurTailIndex = index;
    }
	/// <summary>
	/// Shows tail index on a car without touching ModcarCurTailIndex. Index 0 leaves the car as it
	/// is; any other index hides "Tail" and shows "TailN" only if that child exists.
	/// </summary>
	public void SetTailbyIndexInGarage(int index,GameObject Car){
		if(index==0){
			return;
		}
		string temp = string.Empty;
		temp = "Tails/Tail";
		Car.transform.Find (temp).gameObject.SetActive (false);
		temp = "Tails/Tail" + index.ToString();
		if(Car.transform.Find (temp)!=null)
		Car.transform.Find (temp).gameObject.SetActive (true);
	}
    /// <summary>
    /// Wheel version of SetTailbyIndex: hides the child for ModcarCurWheelIndex and shows "Wheel"
    /// for 0 or "WheelN" for N.
    /// </summary>
    public void SetWheelbyIndex(int index,GameObject Car){

        if(ModcarCurWheelIndex==index){
            return;
        }
        string temp = string.Empty;
        if (ModcarCurWheelIndex == 0) {
            temp = "Wheels/Wheel";
        } else {
            temp = "Wheels/Wheel" + ModcarCurWheelIndex.ToString();
        }
        Car.transform.Find (temp).gameObject.SetActive (false);
        temp = string.Empty;
        if(index==0){
            temp = "Wheels/Wheel";
        }else{
            temp = "Wheels/Wheel" + index.ToString();
        }
        Car.transform.Find (temp).gameObject.SetActive (true);
        // Must stay in step with the visible wheel, or a later swap hides the wrong child.
        ModcarCurWheelIndex = index;
    }
	/// <summary>
	/// Shows wheel index without touching ModcarCurWheelIndex; index 0 leaves the car unchanged.
	/// </summary>
	public void SetWheelbyIndexInGarage(int index,GameObject Car){
		if(index==0){
			return;
		}
		string temp = string.Empty;
		temp = "Wheels/Wheel";
		Car.transform.Find (temp).gameObject.SetActive (false);
		temp = "Wheels/Wheel" + index.ToString();
        if(Car.transform.Find (temp)!=null)
		Car.transform.Find (temp).gameObject.SetActive (true);
	}

    /// <summary>
    /// Paint tab: refreshes the panel, marks the garage popup as ModShop, tweens the camera over
    /// 0.5 s, turns the car to 220 degrees and shows only the paint panel.
    /// </summary>
    public void onModTabPaintin(){
        XGlobal.instance.setUMPage (XGlobal.UM_PAGE.BuyPaint);
        InitColorShopUi ();
		garageMain.curPopupState = GarageScene.PopupState.ModShop;

        iTween.MoveTo(Camera.main.gameObject, new Vector3(0, 1.5f, -3.5f), 0.5f);

        iTween.RotateTo(Camera.main.gameObject, new Vector3(20, 0, 0), 0.5f);

		garageMain.carRoot.GetComponent<DragRotate>().RotateToEulerAngle(220);
        uiOperateColor.SetActive(true);
        uiOperateWheels.SetActive(false);
        uiOperateTails.SetActive(false);
        uiOperateModTab.SetActive(false);
    }
    /// <summary>
    /// Wheel tab: the camera position is tweened but its rotation is not, so it keeps the angle of
    /// the previous view.
    /// </summary>
    public void onModTabWheels(){
        XGlobal.instance.setUMPage (XGlobal.UM_PAGE.BuyWheel);
        InitWheelShopUi ();
		garageMain.curPopupState = GarageScene.PopupState.ModShop;

        iTween.MoveTo(Camera.main.gameObject, new Vector3(-0.5f, 0.8f, -3.0f), 0.5f);
		garageMain.carRoot.GetComponent<DragRotate>().RotateToEulerAngle(235);
        uiOperateColor.SetActive(false);
        uiOperateWheels.SetActive(true);
        uiOperateTails.SetActive(false);
        uiOperateModTab.SetActive(false);
    }
    /// <summary>
    /// Spoiler tab: camera goes to the car's side and the car turns to 300 degrees.
    /// </summary>
    public void onModTabTails(){
        XGlobal.instance.setUMPage (XGlobal.UM_PAGE.BuySpoiler);
        InitTailShopUi ();
		garageMain.curPopupState = GarageScene.PopupState.ModShop;

        iTween.MoveTo(Camera.main.gameObject, new Vector3(2f, 1f, -3.0f), 0.5f);
        iTween.RotateTo(Camera.main.gameObject, new Vector3(355, 340, 0), 0.5f);
		garageMain.carRoot.GetComponent<DragRotate>().RotateToEulerAngle(300);
        uiOperateColor.SetActive(false);
        uiOperateWheels.SetActive(false);
        uiOperateTails.SetActive(true);
        uiOperateModTab.SetActive(false);
    }
    /// <summary>
    /// Shows only the tab selector, lets DragRotate take manual rotation, and tweens the camera to
    /// the overview pose.
    /// </summary>
    public void InitModShop(){
        uiOperateColor.SetActive(false);
        uiOperateWheels.SetActive(false);
        uiOperateTails.SetActive(false);
        uiOperateModTab.SetActive(true);
		garageMain.carRoot.GetComponent<DragRotate>().manualRot = true;
		garageMain.carRoot.GetComponent<DragRotate>().RotateToEulerAngle(235);
        iTween.MoveTo(Camera.main.gameObject, new Vector3(0,1f,-3.5f), 0.5f);
        iTween.RotateTo(Camera.main.gameObject, new Vector3(5f, 0, 0), 0.5f);
    }
	/// <summary>
	/// Tweens the camera back to the pose saved in Start, hides the panel and hands rotation back
	/// from manual control.
	/// </summary>
	public void LeaveModShop(){
        iTween.MoveTo(Camera.main.gameObject, camPositoin, 0.5f);
        iTween.RotateTo(Camera.main.gameObject, camrotation, 0.5f);
		garageMain.uiOperateModShop.SetActive (false);
		garageMain.carRoot.GetComponent<DragRotate>().manualRot = false;
		// Previews end here, so the tracking indices go back to the saved parts that OnEnable will
		// also load.
		ModcarCurWheelIndex = garageMain.curWheelsIdx;
		ModcarCurTailIndex = garageMain.curTailsIdx;
		// ResetCamPos then sets the camera's local pose directly to fixed values.
		ResetCamPos ();
	}
    /// <summary>
    /// Copies the car's sticker config into the fields that ChangeOrResetSticker reads, and updates
    /// the two sticker buttons' sprites.
    /// </summary>
    private void SetStickerData(int carIdx){
        stickerColor1 = XGameConfigs.instance.cars [carIdx].decalColor;
        stickerColor2 = XGameConfigs.instance.cars [carIdx].decalColor2;
        stickerSprite1 = XGameConfigs.instance.cars [carIdx].decalSprite;
        stickerSprite2 = XGameConfigs.instance.cars [carIdx].decalSprite2;
        stickerNormal = XGameConfigs.instance.cars [carIdx].bodyNormalTex;
        stickerDecalTex1 = XGameConfigs.instance.cars [carIdx].bodyDecalTex;
        stickerDecalTex2 = XGameConfigs.instance.cars [carIdx].bodyDecalTex2;
        colorItems [10].GetComponent<Image> ().sprite = stickerSprite1;
        colorItems [11].GetComponent<Image> ().sprite = stickerSprite2;
    }
    /// <summary>
    /// idx 1 or 2 applies that sticker's decal texture and tint. Sticker 1 needs both its sprite
    /// and its texture, sticker 2 only its texture; if they are missing the material is left as it
    /// was. idx 0 or below restores the normal texture and leaves the color to the caller.
    /// </summary>
    private void ChangeOrResetSticker(int idx){
        if (idx > 0) {
            if (idx == 1) {
                if (stickerSprite1 != null && stickerDecalTex1 != null) {
                    garageMain.currentCar.bodyRenderer.material.mainTexture = stickerDecalTex1;
                    garageMain.currentCar.bodyRenderer.material.color = stickerColor1;
                }
            } else if (idx == 2) {
                if (stickerDecalTex2 != null) {
                    garageMain.currentCar.bodyRenderer.material.mainTexture = stickerDecalTex2;
                    garageMain.currentCar.bodyRenderer.material.color = stickerColor2;
                }
            }
        } else {
            if (stickerNormal != null) {
                garageMain.currentCar.bodyRenderer.material.mainTexture = stickerNormal;
            }
        }
    }
    /// <summary>
    /// Unlocks the sticker slot for the current car and records it as the previewed color slot.
    /// </summary>
    private void SaveStickerDataLocal(int idx){
        LocalDB.updateCarStateUnlocked (garageMain.curCarIdx, idx, true,LocalDB.UpStateCar.COLOR);
		garageMain.curColorIdx = idx;
    }
    /// <summary>
    /// Reads the Wheels children of the car's standard prefab. Slot 0 is reserved for the default
    /// "Wheel", and the numbers parsed from the other names follow in child order. Children Wheel,
    /// Wheel2 and Wheel5 give {0, 2, 5}; int.Parse throws if a name's suffix is not a number.
    /// </summary>
    private void InitWheelData(){
        GameObject car = XGameConfigs.instance.cars [garageMain.curCarIdx].standard as GameObject;
        int imax = car.transform.Find ("Wheels").childCount;
        WheelSpritIdx = null;
        WheelSpritIdx = new int[imax];
        WheelSpritIdx [0] = 0;
        int tempi = 1;
        foreach (Transform child in car.transform.Find("Wheels")) {
            if (child.name != "Wheel") {
				WheelSpritIdx [tempi] = int.Parse (child.name.Replace ("Wheel", string.Empty));
				tempi++;
            }
        }
    }
    /// <summary>
    /// Valid only for button indices below WheelSpritIdx.Length.
    /// </summary>
    private int WheelIndexBybtn(int btnvalue){
		return WheelSpritIdx [btnvalue];
    }
	/// <summary>
	/// Linear search from model index back to button index; returns 0, the default wheel's button,
	/// when not found.
	/// </summary>
	private int BtyIndexbyWheel(int wheelIdx){
		for (int i = 0; i < WheelSpritIdx.Length; i++) {
			if (WheelSpritIdx [i] == wheelIdx) {
                return i;
            }
		}
        return 0;
    }
	/// <summary>
	/// Same reverse lookup for tails; an unknown tail gives button 0.
	/// </summary>
	private int BtyIndexbyTail(int TailIdx){
		for (int i = 0; i < TailSpritIdx.Length; i++) {
            if (TailSpritIdx [i] == TailIdx) {
                return i;
            }
		}
		return 0;
	}
    /// <summary>
    /// Valid only for button indices below TailSpritIdx.Length.
    /// </summary>
    private int TailIndexBybtn(int btnvalue){
		return TailSpritIdx [btnvalue];
    }

    /// <summary>
    /// Tail version of InitWheelData: children Tail, Tail1 and Tail3 give {0, 1, 3}.
    /// </summary>
    private void InitTailData(){
        GameObject car = XGameConfigs.instance.cars [garageMain.curCarIdx].standard as GameObject;
        int imax = car.transform.Find ("Tails").childCount;
        TailSpritIdx = null;
        TailSpritIdx = new int[imax];
        TailSpritIdx [0] = 0;
        int tempi=1;
        foreach (Transform child in car.transform.Find("Tails")) {
            if (child.name != "Tail") {
				TailSpritIdx [tempi] = int.Parse (child.name.Replace ("Tail", string.Empty));
                tempi++;
            }
        }
    }
    /// <summary>
    /// view购买按钮文字resetConfirmtext.
    /// </summary>
    private void ResetConfirmText(LocalDB.UpStateCar cur,int price){
        // A price of 0 gives APPLY and any other price gives BUY, written to the confirm label of
        // the panel for that kind.
        if (cur == LocalDB.UpStateCar.COLOR) {
            if (price == 0) {
                uiOperateColor.transform.Find("Btn-Confirm/Text").GetComponent<Text>().text = "APPLY";
            } else {
                uiOperateColor.transform.Find("Btn-Confirm/Text").GetComponent<Text>().text = "BUY";
            }
        } else if (cur == LocalDB.UpStateCar.WHEEL) {
            if (price == 0) {
                uiOperateWheels.transform.Find("Btn-Confirm/Text").GetComponent<Text>().text = "APPLY";
            } else {
                uiOperateWheels.transform.Find("Btn-Confirm/Text").GetComponent<Text>().text = "BUY";
            }
        } else if (cur == LocalDB.UpStateCar.TAIL) {
            if (price == 0) {
                uiOperateTails.transform.Find ("Btn-Confirm/Text").GetComponent<Text> ().text = "APPLY"; 
            } else {
                uiOperateTails.transform.Find ("Btn-Confirm/Text").GetComponent<Text> ().text = "BUY"; 
            }
        }
    }

    /// <summary>
    /// Static, so it can set the fixed garage camera pose without an instance.
    /// </summary>
    public static void ResetCamPos()
    {
        Camera.main.transform.localPosition = new Vector3(0.0f, 1.55f, -4.46f);
        Camera.main.transform.localEulerAngles = new Vector3(10f, 0, 0);
    }
}

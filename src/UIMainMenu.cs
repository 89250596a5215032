/*
 * Main menu panel that blocks Start until extra data has been fetched. It registers for messages
 * in Awake. show sets isDelay and a sibling WaitMask from LocalDB.extraDataGetted, and the
 * GetExtraDataSuccess message clears the delay and checks the mask again. Once the delay is clear,
 * onStart hides the menu and sends ShowGuideScene or ShowGarage.
 */
using UnityEngine;

public class UIMainMenu : BaseUI, MsgMediator
{

    void Awake()
    {
        MsgFacade.registorMediator(this);
    }
    public override void show(System.Action showCompleteEvent = null, object data = null)
    {
        base.show(showCompleteEvent, data);
        isDelay = !LocalDB.extraDataGetted;

        transform.parent.Find("WaitMask").gameObject.SetActive(!LocalDB.extraDataGetted);
    }

    public override void hide(System.Action hideCompleteEvent = null)
    {
        base.hide(hideCompleteEvent);
    }

    public override void HideAnimationEnd()
    {
        base.HideAnimationEnd();
    }


    /// <summary>
    /// Only GetExtraDataSuccess is handled; every other message is ignored.
    /// </summary>
    public void handleMsg(MsgFacade.MsgType msgId, object body, System.Action action)
    {
        if (msgId == MsgFacade.MsgType.GetExtraDataSuccess)
        {
            isDelay = false;
            transform.parent.Find("WaitMask").gameObject.SetActive(!LocalDB.extraDataGetted);
        }
    }
    public void removeMsgListener()
    {
        MsgFacade.removeMediator(this);
    }


    public void onBack()
    {
        LocalDB.save();
    }

    public void onStart()
    {
        // Start taps are ignored while extra data is still pending.
        if (isDelay)
        {
            return;
        }
        else
        {
            hide();

            if (LocalDB.hasForceGuide)
            {
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowGuideScene);
            }
            else
                MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
        }
    }

    public void onSetting()
    {
        MsgFacade.sendMsg(MsgFacade.MsgType.ShowSettingDlg);
    }


}

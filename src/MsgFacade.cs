using System;
using System.Collections.Generic;

/// <summary>
/// The message bus between screens: sendMsg hands a message to every registered mediator. A
/// message that no screen of this game handles simply finds no mediator.
/// </summary>
public static class MsgFacade
{
	public enum MsgType
	{
		ShowGarage, ShowGuideScene, ShowSelectMatch, ShowRankDlg, ShowSettingDlg, ShowShopDlg, ShowCarSaleDlg,
		ShowChangeNameDlg, ShowEventDetailDlg, ShowMaintainDlg, UpdateNums, GetExtraDataSuccess, RestartGame, BackToGarage
	}

	private static List<MsgMediator> mediators = new List<MsgMediator>();

	public static void registorMediator(MsgMediator mediator)
	{
		if (!mediators.Contains(mediator)) mediators.Add(mediator);
	}

	public static void removeMediator(MsgMediator mediator)
	{
		mediators.Remove(mediator);
	}

	public static void sendMsg(MsgType type, object body = null, Action action = null)
	{
		foreach (MsgMediator mediator in mediators.ToArray())
		{
			// A screen destroyed with its scene no longer listens.
			if (mediator is UnityEngine.Object o && o == null)
			{
				mediators.Remove(mediator);
				continue;
			}
			mediator.handleMsg(type, body, action);
		}
	}
}

public interface MsgMediator
{
	void handleMsg(MsgFacade.MsgType msgId, object body, Action action);
	void removeMsgListener();
}

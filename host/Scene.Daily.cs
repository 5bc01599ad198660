using System;
using System.Collections.Generic;
using UnityEngine;

// The title scene's part for daily reward, daily missions, achievements, gifts and mail.
public static partial class TitleScene
{
	static void AuthorDaily(Dictionary<Type, Component> made)
	{
		MessageViewController message = Made<MessageViewController>(made);
		if (message == null) return;
		// The message panel is open only while the Mail view is; it shows the mail tab first, and the daily missions
		// are the other tab's panel.
		Panel(message.gameObject, UIViewType.Mail);
		message.dailyMission.SetActive(false);
		DailyMissionViewController missions = Made<DailyMissionViewController>(made);
		if (missions != null)
			missions.transform.parent = message.dailyMission.transform;
		foreach (MessageViewBtnType type in Enum.GetValues(typeof(MessageViewBtnType)))
		{
			MessageViewBtn tab = (MessageViewBtn)Widget(message.transform, type + "Btn", typeof(MessageViewBtn));
			tab.messageViewController = message;
			tab.btnType = type;
		}
		// A mail row's claim button.
		MailGrid row = ((GameObject)message.mailPrefab).GetComponent<MailGrid>();
		row.btn = (Mailbtn)Widget(row.transform, "Mailbtn", typeof(Mailbtn));

		// The gift view's button opens the gift draw.
		GiftViewController gift = Made<GiftViewController>(made);
		if (gift != null)
			gift.giftBtn.gameObject.AddComponent<MenuBtn>().type = MenuBtnType.to_gift_draw;
	}
}

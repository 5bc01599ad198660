using System;
using System.Collections.Generic;
using UnityEngine;

// The title scene's part for friends, Facebook, analytics, Muneris messages, Propeller and the event banner.
public static partial class TitleScene
{
	static void AuthorSocial(Dictionary<Type, Component> made)
	{
		// The friend lists are open only while their view is, and build their rows when it opens.
		Panel<EnergyRequestViewController>(made, UIViewType.Energy_request);
		Panel<TellRequestViewController>(made, UIViewType.Tell);
		Panel<InviteViewController>(made, UIViewType.Invite);

		// A friend row is itself the button: its collider and button colours sit beside the row's button component.
		if (Made<MainViewController>(made) != null) SocialButton(Made<MainViewController>(made).rankingItem);
		if (Made<InviteViewController>(made) != null) SocialButton(Made<InviteViewController>(made).btnPrefab);
		if (Made<TellRequestViewController>(made) != null) SocialButton(Made<TellRequestViewController>(made).btnPrefab);
		if (Made<EnergyRequestViewController>(made) != null) SocialButton(Made<EnergyRequestViewController>(made).btnPrefab);

		// The result's Facebook button logs in and posts the score that the view hands it.
		if (Made<ResultViewController>(made) != null)
			Made<ResultViewController>(made).loginAndPostBtn.type = MenuBtnType.facebook_login_and_post;

		// The event client's server setting points at the event server stand-in on 127.0.0.1.
		if (Made<EventSystemController>(made) != null)
			Made<EventSystemController>(made).apiURLPrefix = EventServer.ApiUrl;
	}

	static void SocialButton(UnityEngine.Object row)
	{
		GameObject go = row as GameObject;
		if (go == null || go.GetComponent<UIButton>() != null) return;
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>();
	}
}

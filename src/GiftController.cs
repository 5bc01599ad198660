/*
 * Runs the gift-point economy for one scene object that registers itself as Instance. Awake hooks
 * static Facebook and menu events. Each energy, invite or rank-up event mails a gift-point reward
 * through MailController and saves the account. Start checks the stored reset time and, once it
 * has passed, mails daily and streak login rewards and schedules the next reset. Draws pick a
 * weighted random gift, deduct one draw's cost from gf_pt, grant the item, save, and announce the
 * result through OnDrawnGift.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GiftController : MonoBehaviour
{
	public static GiftController Instance { get; private set; }

	/// <summary>
	/// Subscribers receive the gift and a slot index: index minus one from Draw, 0 from
	/// DrawImmediate.
	/// </summary>
	public static Action<Values.GiftType, int> OnDrawnGift;

	int pendingInviteRewards;

	int pendingEnergyReceiveRewards;

	int pendingEnergySentRewards;

	int pendingRankupRewards;

	/// <summary>
	/// Armed by InitDraw and cleared by Draw, so each arming allows one Draw.
	/// </summary>
	bool _pendingDraw;

	public int getGifts()
	{
		// Integer division, so gf_pt of 250 with 100 points per draw gives 2 available draws.
		return AccountController.GetInstance().Data.gf_pt / Values.GiftPointsPerDraw();
	}

	void ev_menuBtn(MenuBtnType type, object param)
	{
		if(type == MenuBtnType.gift_draw)
		{
			// A direct draw grants the gift at once; to_gift_draw instead arms a draw and opens
			// the draw view.
			StartCoroutine(DrawImmediate());
		}
		else if(type == MenuBtnType.to_gift_draw)
		{
			onDrawPage();
		}
	}
	void Awake()
	{
		Instance = this;

		FacebookController.OnFacebookEnergySent += ev_energySent;
		FacebookController.OnFacebookInviteSent += ev_inviteSent;
		FacebookController.OnFacebookRankUp += ev_rankUp;
		MenuBtn.OnMenuBtn += ev_menuBtn;
	}

	/// <summary>
	/// The events are static, so removing the handlers here stops them from calling into a
	/// destroyed instance.
	/// </summary>
	void OnDestroy()
	{
		FacebookController.OnFacebookEnergySent -= ev_energySent;
		FacebookController.OnFacebookInviteSent -= ev_inviteSent;
		FacebookController.OnFacebookRankUp -= ev_rankUp;
		MenuBtn.OnMenuBtn -= ev_menuBtn;
	}

	void Start()
	{
		double giftResetTime = AccountController.GetInstance().Data.gf_rstTime;
		DateTime lastLogin;
		// A zero reset time, or one the converter rejects, falls back to the current server time.
		if(giftResetTime != 0)
		{
			try
			{
				lastLogin = TimeController.UnixTimeStampToDateTime(giftResetTime);
			}
			catch(Exception)
			{
				lastLogin = TimeController.UnixTimeStampToDateTime(KakaoGameUserInfo.Instance.server_time);
			}
		}
		else
		{
			lastLogin = TimeController.UnixTimeStampToDateTime(KakaoGameUserInfo.Instance.server_time);
		}
		DateTime currentDateTime  = TimeController.UnixTimeStampToDateTime(KakaoGameUserInfo.Instance.server_time);
		// The difference is zero or more once the stored reset time is at or before server time,
		// which includes the zero-time fallback.
		if((currentDateTime - lastLogin).TotalSeconds >= 0)
		{
			DateTime tomorrow = DateTime.Now.AddDays(1);
			// The next reset is set to 04:00 tomorrow on the device's local clock.
			DateTime newDateTime = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 4, 0, 0);
			StartCoroutine(newDayActive(newDateTime));
		}
	}

	IEnumerator newDayActive(DateTime newDateTime)
	{
		AccountController.GetInstance().Data.gf_pt_today = 0;
		// Read before gf_rstTime is overwritten below; this is the previous reset time the streak
		// is measured from.
		DateTime lastLogin = TimeController.UnixTimeStampToDateTime(AccountController.GetInstance().Data.gf_rstTime);

		int dayAccum = 1;
		TimeSpan temp = newDateTime - lastLogin;
		// Resets one day apart keep the streak. A previous reset at 04:00 today and a new one at
		// 04:00 tomorrow are exactly one day apart, so gf_day_accum goes up; a longer gap restarts
		// it at 1.
		if(temp.TotalDays > 1)
		{
			dayAccum = AccountController.GetInstance().Data.gf_day_accum = 1;
		}
		else
		{
			dayAccum = ++AccountController.GetInstance().Data.gf_day_accum;
		}
		AccountController.GetInstance().Data.gf_rstTime = TimeController.ConvertToTimestamp(newDateTime);
		Localization l = Localization.instance;
		MailData mailData_newDay = new MailData(MailType.Gift, Values.RewardDataType.GiftPoint, Values.GP_login());
		mailData_newDay.extraData.Add(new KeyValuePair<string, string>("desc", l.Get("login_daily")));
		MailData mailData_accumDay = new MailData(MailType.Gift, Values.GP_login_accum_type(dayAccum), Values.GP_login_accum(dayAccum));
		mailData_accumDay.extraData.Add(new KeyValuePair<string, string>("desc", string.Format(l.Get("accum_login_day"), dayAccum)));
		// Both rewards go into the mailbox rather than straight into the balance, and the account
		// is saved afterwards.
		MailController.GetInstance().addMail(mailData_newDay, true);
		MailController.GetInstance().addMail(mailData_accumDay, true);
		yield return StartCoroutine(AccountController.GetInstance().saveData());
	}

	void ev_energySent(string fbID)
	{
		Localization l = Localization.instance;
		// Looks up the display name by Facebook id in the cached user list.
		string name = FacebookController.Instance.GetFacebookUserDataFromCache().Find(obj => obj.id == fbID).name;

		MailData mailData = new MailData(MailType.Gift, Values.RewardDataType.GiftPoint, Values.GP_sent_energy());
		mailData.extraData.Add(new KeyValuePair<string, string>("desc", string.Format(l.Get("sent_energy_to"), name)));
		MailController.GetInstance().addMail(mailData, true);

		StartCoroutine(AccountController.GetInstance().saveData());
	}

	void ev_inviteSent(string name)
	{
		Localization l = Localization.instance;
		MailData mailData = new MailData(MailType.Gift, Values.RewardDataType.GiftPoint, Values.GP_invite());
		mailData.extraData.Add(new KeyValuePair<string, string>("desc", string.Format(l.Get("sent_invite_to"), name)));
		MailController.GetInstance().addMail(mailData, true);

		StartCoroutine(AccountController.GetInstance().saveData());
	}

	void ev_rankUp(int ups)
	{
		Localization l = Localization.instance;
		MailData mailData = new MailData(MailType.Gift, Values.RewardDataType.GiftPoint, Values.GP_rank_up(ups));
		mailData.extraData.Add(new KeyValuePair<string, string>("desc", string.Format(l.Get("rank_up_by"), ups)));
		MailController.GetInstance().addMail(mailData, true);

		StartCoroutine(AccountController.GetInstance().saveData());
	}

	bool isRewardableWithinGlobalLimit()
	{
		if(AccountController.GetInstance().Data.gf_pt >= Values.GiftPointsLimit())
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	void Update()
	{
	}

	public void InitDraw()
	{
		_pendingDraw = true;
	}

	IEnumerator Draw(int index)
	{
		// Clearing the flag before anything yields blocks a second Draw until InitDraw runs again.
		if(!_pendingDraw) yield break;
		_pendingDraw = false;

		Values.GiftType gift = getRandomGift();

		if(OnDrawnGift != null)
		{
			OnDrawnGift(gift, index - 1);
		}

		yield return StartCoroutine(receiveAndSaveGift(gift));
	}

	IEnumerator DrawImmediate()
	{
		Values.GiftType gift = getRandomGift();

		// The gift is granted and saved before the popup and OnDrawnGift fire.
		yield return StartCoroutine(receiveAndSaveGift(gift));

		MenuController.GetInstance().ShowPicturePopup(string.Format(Localization.instance.Get("gift_receive_msg"), Strings.GiftName(gift)), Strings.SpriteNames.Gift(gift), Localization.instance.Get("Congratulations!"));
		if(OnDrawnGift != null)
		{
			OnDrawnGift(gift, 0);
		}
	}

	public Values.GiftType getRandomGift()
	{
		float sum = 0;
		// Weighted pick: chance[i] is the weight of the gift whose enum value is i, so the array
		// must follow enum order.
		float[] chance = Values.GiftChanceAll();
		for(int i = 0; i < chance.Length; i++)
		{
			sum += chance[i];
		}

		float winningNumber = UnityEngine.Random.Range(0, sum);
		float temp = 0;
		for(int i = 0; i < chance.Length; i++)
		{
			temp += chance[i];
			// Weights [1, 3] sum to 4; a roll of 2.5 passes index 0 at running total 1 and stops
			// at index 1 at total 4.
			if(winningNumber <= temp)
			{
				return (Values.GiftType) i;
			}
		}

		// Reached only if no running total reaches the roll.
		return Values.GiftType.cs_wing;
	}

	public Values.GiftType getRandomGiftEqualized()
	{
		// The int overload excludes the maximum, giving each index from 0 to count minus one equal
		// odds. This matches the members only while they are numbered from zero without gaps.
		return (Values.GiftType) UnityEngine.Random.Range(0, Enum.GetValues(typeof(Values.GiftType)).Length);
	}

	public IEnumerator receiveAndSaveGift(Values.GiftType gf)
	{
		// Reloads the account before changing it, so the deduction and grant apply to freshly
		// loaded data.
		yield return StartCoroutine(AccountController.GetInstance().loadData());
		AccountController.GetInstance().Data.gf_pt -= Values.GiftPointsPerDraw();
		switch(gf)
		{
		case Values.GiftType.cs_bst:
			AccountController.GetInstance().addCS(Values.CS_TYPE.Boost, 1);
			break;
		case Values.GiftType.cs_color:
			AccountController.GetInstance().addCS(Values.CS_TYPE.Color, 1);
			break;
		case Values.GiftType.cs_exp:
			AccountController.GetInstance().addCS(Values.CS_TYPE.Exp, 1);
			break;
		case Values.GiftType.cs_gold:
			AccountController.GetInstance().addCS(Values.CS_TYPE.Gold, 1);
			break;
		case Values.GiftType.cs_pu:
			AccountController.GetInstance().addCS(Values.CS_TYPE.Powerup, 1);
			break;
		case Values.GiftType.cs_s:
			AccountController.GetInstance().addCS(Values.CS_TYPE.Score, 1);
			break;
		case Values.GiftType.cs_wing:
			AccountController.GetInstance().addCS(Values.CS_TYPE.Wing, 1);
			break;
		case Values.GiftType.gold_1000:
			AccountController.GetInstance().Data.gold += 1000;
			break;
		case Values.GiftType.gold_1500:
			AccountController.GetInstance().Data.gold += 1500;
			break;
		case Values.GiftType.gold_2500:
			AccountController.GetInstance().Data.gold += 2500;
			break;
		case Values.GiftType.gold_5000:
			AccountController.GetInstance().Data.gold += 5000;
			break;
		case Values.GiftType.gold_7500:
			AccountController.GetInstance().Data.gold += 7500;
			break;
		case Values.GiftType.gem_1:
			AccountController.GetInstance().Data.gems += 1;
			break;
		case Values.GiftType.gem_10:
			AccountController.GetInstance().Data.gems += 10;
			break;
		case Values.GiftType.gem_5:
			AccountController.GetInstance().Data.gems += 5;
			break;
		}
		yield return StartCoroutine(AccountController.GetInstance().saveData());
	}

	void onDrawPage()
	{
		
		// Arms a draw before opening the view, so the next Draw is allowed.
		InitDraw();
		
		MenuController.GetInstance().AddView(UIViewType.Gift_draw, true, false);
	}
}

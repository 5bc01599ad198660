/*
 * Reports gameplay, menu, social and purchase activity as analytics app events through Muneris
 * AppEvents. Awake subscribes private handlers to static events of other controllers and registers
 * this component as a Muneris callback; OnDestroy removes each of them. Each handler builds a
 * Hashtable of parameters and reports it under a fixed event name. Handlers that report localized
 * names switch Localization to English first and restore the player's language afterwards, so
 * reported names do not vary with language.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Muneris;
using Muneris.VirtualStore;

public class FlurryController : MonoBehaviour, IMunerisCallback, IProductMessageCallback
{
    void Awake()
    {
        CharactersController.OnCharLvlUp += ev_charLvlup;
        PriceController.OnRequestIAP += ev_requestPurchase;
        EquipmentsController.OnEquLvlUp += ev_equLvlUp;
        GameController.OnPrepareShowStageResult += ev_gameResult;
        FacebookController.OnFacebookEnergySent += ev_heartSent;
        FacebookController.OnFacebookLoggedIn += ev_facebookLoggedIn;
        GiftController.OnDrawnGift += ev_giftDrawn;
        GameController.OnPrepareRun += ev_prepareRun;
        AddCoinsBtn.OnCoinAdded += ev_addCoins;
        MenuBtn.OnMenuBtn += ev_menuBtn;
        // This registration lets Muneris call OnProductPackagePurchase with purchase results; it
        // is paired with RemoveCallback in OnDestroy, which uses the same arguments.
        Muneris.Muneris.AddCallback(this, new string[0]);
    }

    void OnDestroy()
    {
        // The static events hold references to this component, so every subscription made in Awake
        // is removed here to keep handlers from running on a destroyed object.
        CharactersController.OnCharLvlUp -= ev_charLvlup;
        PriceController.OnRequestIAP -= ev_requestPurchase;
        EquipmentsController.OnEquLvlUp -= ev_equLvlUp;
        GameController.OnPrepareShowStageResult -= ev_gameResult;
        FacebookController.OnFacebookEnergySent -= ev_heartSent;
        FacebookController.OnFacebookLoggedIn -= ev_facebookLoggedIn;
        GiftController.OnDrawnGift -= ev_giftDrawn;
        GameController.OnPrepareRun -= ev_prepareRun;
        AddCoinsBtn.OnCoinAdded -= ev_addCoins;
        MenuBtn.OnMenuBtn -= ev_menuBtn;
        Muneris.Muneris.RemoveCallback(this, new string[0]);
    }

    /// <summary>
    /// Level 1 is reported as an unlock, and any higher level is reported as a level-up carrying
    /// LevelReached.
    /// </summary>
    private void ev_charLvlup(int charNum, int lvl)
    {
		// Saving and restoring the language around the report gives English names whatever the
		// player's setting; the restore must run after the last Strings lookup.
		string currentLang = Localization.instance.currentLanguage;
		Localization.instance.currentLanguage = "English";
        System.Collections.Hashtable eventData = new System.Collections.Hashtable();
		if(lvl>1)
		{
			eventData["name"] = Strings.CharName(charNum);
			eventData["LevelReached"] = lvl;
			Muneris.AppEvent.AppEvents.Report("Character level up", eventData);
		}else
		{
			eventData["name"] = Strings.CharName(charNum);
			Muneris.AppEvent.AppEvents.Report("Character Unlocked", eventData);
		}
		Localization.instance.currentLanguage = currentLang;
    }

    /// <summary>
    /// Reports a purchase request only for packages found in the Muneris map and not null; the gem
    /// value is the quantity of the package's first bundle.
    /// </summary>
    private void ev_requestPurchase(string packageID)
    {
        if(MunerisController.GetInstance().ProductPackageMap.ContainsKey(packageID))
        {
            Muneris.VirtualStore.ProductPackage pp = MunerisController.GetInstance().ProductPackageMap[packageID];
            if(pp != null)
            {
                System.Collections.Hashtable eventData = new System.Collections.Hashtable();	
                eventData["packageID"] = pp.PackageId;
                eventData["gem"] = pp.ProductPackageBundles[0].Quantity.Value.ToString();
                eventData["price"] = pp.Price;
                Muneris.AppEvent.AppEvents.Report("IAP clicked", eventData);
            }
        }
    }

    private void ev_equLvlUp(int equNum, int lvl)
    {
		string currentLang = Localization.instance.currentLanguage;
		Localization.instance.currentLanguage = "English";
        System.Collections.Hashtable eventData = new System.Collections.Hashtable();
        if(lvl>1)
		{
        	eventData["name"] = Strings.EquNameFromNum(equNum);
			eventData["LevelReached"] = lvl;
        	Muneris.AppEvent.AppEvents.Report("Equipment level up", eventData);	
		}else
		{
			eventData["name"] = Strings.EquNameFromNum(equNum);
        	Muneris.AppEvent.AppEvents.Report("Equipment Unlocked", eventData);
		}
		Localization.instance.currentLanguage = currentLang;
    }

    /// <summary>
    /// Only the listed button types are reported; any other type is ignored.
    /// </summary>
    private void ev_menuBtn(MenuBtnType type, object prm)
    {
        switch (type)
        {
            case MenuBtnType.tutorial:
                Muneris.AppEvent.AppEvents.Report("Tutorial");
                break;
            case MenuBtnType.start_draw_equ:
                System.Collections.Hashtable eventData = new System.Collections.Hashtable();
                // prm is reported through its ToString, so that text becomes the draw type.
                eventData["type"] = prm.ToString();
                Muneris.AppEvent.AppEvents.Report("Draw Equipment", eventData);
                break;
            case MenuBtnType.to_mail:
            case MenuBtnType.to_gift:
            case MenuBtnType.to_stage_select:
            case MenuBtnType.to_achievement:
            case MenuBtnType.to_character:
            case MenuBtnType.to_equ:
            case MenuBtnType.facebook_login:
            case MenuBtnType.to_propeller:
                // The enum member name is the event name, so renaming a member changes the
                // reported event.
                Muneris.AppEvent.AppEvents.Report(type.ToString());
                break;
        }
    }

    /// <summary>
    /// Stage Completed is reported only when a mission was completed this run; the distance, score,
    /// coin and character summaries are reported after every result.
    /// </summary>
    private void ev_gameResult()
    {
		string currentLang = Localization.instance.currentLanguage;
		Localization.instance.currentLanguage = "English";
        if(StageInfoController.GetInstance().completedMissionThisRun())
        {
            // stage completed
            System.Collections.Hashtable eventData = new System.Collections.Hashtable();	
            eventData["stage"] = StageInfoController.GetInstance().CurrentMission;
            Muneris.AppEvent.AppEvents.Report("Stage Completed", eventData);
        }

        // stage complete score summary
		{
	        System.Collections.Hashtable eventData = new System.Collections.Hashtable();	
        	// Buckets the distance into 1000 m ranges: 2345 becomes 2000 and is reported as 2000 -
        	// 3000M.
        	int mileage = (int)Mathf.Floor( (int)( StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) ) / 1000f ) * 1000;
			eventData["range"] = mileage.ToString() + " - " + (mileage+1000).ToString()+"M";
        	Muneris.AppEvent.AppEvents.Report("Stage Completed Distance", eventData);
		}

		{
	        System.Collections.Hashtable eventData = new System.Collections.Hashtable();	
        	// A score of 123456 floors to 120000 and is reported as 120000 - 130000.
        	int score = (int)Mathf.Floor(GameController.GetInstance().getTotalScore() / 10000f) * 10000;
			eventData["range"] = score + " - " + (score+10000);
        	Muneris.AppEvent.AppEvents.Report("Stage Completed Score", eventData);
		}

		{
	        System.Collections.Hashtable eventData = new System.Collections.Hashtable();	
        	// 137 coins floor to 100 in steps of 50 and are reported as 100 - 150.
        	int coin = (int)Mathf.Floor(StageInfoController.GetInstance().CurrentCoinsPicked / 50f) * 50;
			eventData["range"] = coin + " - " + (coin+50);
        	Muneris.AppEvent.AppEvents.Report("Stage Completed Coin Picked", eventData);
		}

		{
	        System.Collections.Hashtable eventData = new System.Collections.Hashtable();
        	// The saved character id is turned into a character number, and that number into its
        	// English name.
        	eventData["name"] = Strings.CharName(Values.CharNum(AccountController.GetInstance().Data.charID));
        	Muneris.AppEvent.AppEvents.Report("Stage Completed Character Used", eventData);
		}
		Localization.instance.currentLanguage = currentLang;
    }

    #region IProductMessageCallback implementation
    /// <summary>
    /// Failures whose message contains the exact, case-sensitive text cancelled are not reported.
    /// Every other failure is reported as IAP cancelled and a success as IAP complete, each only
    /// when the package is not null.
    /// </summary>
    public void OnProductPackagePurchase(Muneris.VirtualStore.ProductPackage productPackage, Muneris.VirtualStore.VirtualStoreException exception)
    {
        if(exception != null)
        {
            if(!exception.Message.Contains("cancelled") && productPackage!=null)
            {
                System.Collections.Hashtable eventData = new System.Collections.Hashtable();	
                eventData["packageID"] = productPackage.PackageId;
                eventData["gem"] = productPackage.ProductPackageBundles[0].Quantity.Value.ToString();
                eventData["price"] = productPackage.Price;
                Muneris.AppEvent.AppEvents.Report("IAP cancelled", eventData);
            }
        }else
        {
            if(productPackage!=null)
            {
                System.Collections.Hashtable eventData = new System.Collections.Hashtable();	
                eventData["packageID"] = productPackage.PackageId;
                eventData["gem"] = productPackage.ProductPackageBundles[0].Quantity.Value.ToString();
                eventData["price"] = productPackage.Price;
                Muneris.AppEvent.AppEvents.Report("IAP complete", eventData);
            }
        }
    }
    #endregion

    private void ev_heartSent(string facebookID)
    {
        Muneris.AppEvent.AppEvents.Report("Facebook Energy Football Sent");
    }

    private void ev_facebookLoggedIn()
    {
        // Any top view other than Title_Main is reported as a login at Result.
        if(MenuController.GetInstance().GetTopView() == UIViewType.Title_Main)
            Muneris.AppEvent.AppEvents.Report("Facebook Logged In at Title");
        else
            Muneris.AppEvent.AppEvents.Report("Facebook Logged In at Result");
    }

    private void ev_giftDrawn(Values.GiftType type, int count)
    {
		string currentLang = Localization.instance.currentLanguage;
		Localization.instance.currentLanguage = "English";
        System.Collections.Hashtable eventData = new System.Collections.Hashtable();
        // The gift name is looked up while English is active.
        eventData["name"] = Strings.GiftName(type);
        Muneris.AppEvent.AppEvents.Report("Gift Drawn", eventData);
		Localization.instance.currentLanguage = currentLang;
    }

    private void ev_prepareRun()
    {
        System.Collections.Hashtable eventData = new System.Collections.Hashtable();
        // The game mode's ToString is the reported value.
        eventData["Game_Mode"] = GameController.GetInstance().mode.ToString();
        Muneris.AppEvent.AppEvents.Report("Start Running", eventData);
    }

    private void ev_addCoins(int coins)
    {
        System.Collections.Hashtable eventData = new System.Collections.Hashtable();
        // The amount is sent as a string.
        eventData["amount"] = coins.ToString();
        Muneris.AppEvent.AppEvents.Report("Coins Added", eventData);
    }

    #region IProductMessageCallback implementation
	/// <summary>
	/// The restore and product-message callbacks are required by the interfaces and do nothing
	/// here.
	/// </summary>
	public void OnProductPackageRestore (List<ProductPackage> productPackages, VirtualStoreException exception)
	{
	}

	public void OnPurchaseRestoreFail (VirtualStoreException e)
	{
	}

	public void OnProductMessageReceive (ProductMessage productMessage)
	{
	}
	#endregion
}

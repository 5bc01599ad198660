/*
 * Drives the item-select menu: for the selected item it shows the name, description and price,
 * sets the purchase button state and highlights that item's button. Item keys are strings: the
 * three ability names, "wing", "cbst", "exp2", "rnd1" and "rnd2". updateGA_real and updateC_real
 * copy ability levels and consumable counts from AccountController and GameController into cached
 * fields, and setElements reads only those caches. Events subscribed in Awake trigger the
 * refreshes. When the Item_select view is added, _OnEnable reloads every cache, selects the first
 * ability again and sets the draw, random-booster and quit buttons.
 */
using UnityEngine;
using System;
using System.Collections;

public class ItemSelectViewController : MonoBehaviour {

	public MenuBtn startBtn;
	
	public MenuBtn purchaseBtn;
	public UILabel itemNameLabel;
	public UILabel itemDescLabel;
	
	public UILabel ga1LvLabel;
	public UILabel ga2LvLabel;
	public UILabel ga3LvLabel;
	
	public MenuBtn drawBtn;
	public MenuBtn[] rndBstBtns;
	
	public UILabel purchaseBtnLabel;
	public UILabel pricingLabel;
	public UILabel priceLabel;
	
	public UISprite priceSprCoin;
	public UISprite priceSprGem;
	
	public UISprite[] rbSpr;

	/// <summary>
	/// Every item key is compared against these three names, so changing them in the Inspector
	/// changes which keys count as abilities; itemSelected starts out equal to ga1_name's default.
	/// </summary>
	public string ga1_name = "cs";
	public string ga2_name = "mgt";
	public string ga3_name = "bst";
	
	/// <summary>
	/// Ability levels written by updateGA_real and read by setElements for the name label, the
	/// description and the max-level check.
	/// </summary>
	private int ga1Lv_cached = 0;
	private int ga2Lv_cached = 0;
	private int ga3Lv_cached = 0;
	
	/// <summary>
	/// Consumable counts written by updateC_real; a count above zero disables purchasing and shows
	/// "Purchased", and zero enables it.
	/// </summary>
	private int bst_cached = 0;
	private int wing_cached = 0;
	private int exp2_cached = 0;
	
	public UIButton[] btns;
	/// <summary>
	/// Each enum value's integer is used as an index into btns, so btns must list the eight buttons
	/// in this order.
	/// </summary>
	public enum btnIndex { GA1, GA2, GA3, WING, SPRINT, EXP2, RB1, RB2 };
	public UISprite selectedIcon;
	private string itemSelected = "cs";
	
	/// <summary>
	/// These labels show the gem prices of wing, cbst and exp2, in that order, and are rewritten on
	/// every setElements call.
	/// </summary>
	public UILabel b1PriceLbl, b2PriceLbl, b3PriceLbl;
	


	void ev_rDataUpdated(){
		// Handlers stay subscribed while the object is inactive, so updates are dropped here until
		// _OnEnable reloads everything.
		if(!gameObject.activeInHierarchy)
			return;
		
		// Each call redraws the panel only if its ability is the one selected.
		updateGA_real(ga1_name);
		updateGA_real(ga2_name);
		updateGA_real(ga3_name);
	}
	

	void ev_selectedItem(string s){
		itemSelected = s;
		setElements(s);
	}
	
	/// <summary>
	/// Handles ability selection exactly as ev_selectedItem handles items.
	/// </summary>
	void ev_selectedGA(string s){
		itemSelected = s;
		setElements(s);
	}
	
	/// <summary>
	/// The purchased key is ignored: all three consumable counts are re-read, and then the panel is
	/// redrawn whatever was bought.
	/// </summary>
	void ev_itemPurchased(string obj){
		updateC_real("wing");
		updateC_real("cbst");
		updateC_real("exp2");
		setElements(itemSelected);
	}
	
	void ev_finishedDrawing(int i){
		// Redraws so the random-booster slots, draw button and selected icon reflect the boosters
		// just drawn.
		setElements(itemSelected);
	}
	

	void ev_viewAdded(UIViewType obj){
		if(obj == UIViewType.Item_select)
			_OnEnable();
	}

	void Awake(){
		// Subscribed in Awake and removed in OnDestroy, so they are paired for the component's
		// whole lifetime, not per activation.
		AccountController.OnRDataUpdated += ev_rDataUpdated;
		MenuController.OnSelectedItem += ev_selectedItem;
		MenuController.OnSelectedGA += ev_selectedGA;
		GameController.OnItemPurchased += ev_itemPurchased;
		DrawBoosterController.OnFinishedDrawing += ev_finishedDrawing;
		MenuController.OnViewAdded += ev_viewAdded;
	}
	
	void OnDestroy(){
		AccountController.OnRDataUpdated -= ev_rDataUpdated;
		MenuController.OnSelectedItem -= ev_selectedItem;
		MenuController.OnSelectedGA -= ev_selectedGA;
		GameController.OnItemPurchased -= ev_itemPurchased;
		DrawBoosterController.OnFinishedDrawing -= ev_finishedDrawing;
		MenuController.OnViewAdded -= ev_viewAdded;
	}
	
	/// <summary>
	/// Unless immediate is true, waits one frame before updating; updateC below works the same way.
	/// </summary>
	IEnumerator updateGA(string ga, bool immediate = false){
		if(!immediate)
			yield return null;
		
		updateGA_real(ga);
	}
	
	IEnumerator updateC(string c, bool immediate = false){
		if(!immediate)
			yield return null;
		
		updateC_real(c);
	}
	
	void updateGA_real(string ga){
		// An unmatched key updates no cache, but it still redraws if it equals itemSelected.
		int level = AccountController.GetInstance().getGlobalAbilityLvl(ga);
		if(ga == ga1_name){
			ga1Lv_cached = level;
			ga1LvLabel.text = "Lv" + level;
		}
		else if(ga == ga2_name){
			ga2Lv_cached = level;
			ga2LvLabel.text = "Lv" + level;
		}
		else if(ga == ga3_name){
			ga3Lv_cached = level;
			ga3LvLabel.text = "Lv" + level;
		}
		if(ga == itemSelected)
			setElements(itemSelected);
	}
	
	void updateC_real(string c){
		if(c == "wing"){
			// The "cbst" key maps to util_bst and bst_cached.
			wing_cached = GameController.GetInstance().util_wing;
		}
		else if(c == "cbst"){
			bst_cached = GameController.GetInstance().util_bst;
		}
		else if(c == "exp2"){
			exp2_cached = GameController.GetInstance().util_exp2;
		}
		if(c == itemSelected)
			setElements(itemSelected);
	}
	
	void _OnEnable(){
		// The start button is given the current mission as its parameter.
		startBtn.parameter = StageInfoController.GetInstance().CurrentMission;
		
		// Caches are loaded before setElements, which reads them.
		updateGA_real(ga1_name);
		updateGA_real(ga2_name);
		updateGA_real(ga3_name);
		
		updateC_real("wing");
		updateC_real("cbst");
		updateC_real("exp2");
		
		itemSelected = ga1_name;
		setElements(itemSelected);
		
		// The draw button shows only when no boosters are drawn; slot x accepts clicks when the
		// count exceeds x, so a count of 1 enables slot 0 only.
		drawBtn.gameObject.SetActive(DrawBoosterController.GetInstance().getCurrentBoosters().Count == 0);
		for(int x=0; x < rndBstBtns.Length; x++)
			rndBstBtns[x].GetComponent<Collider>().enabled = DrawBoosterController.GetInstance().getCurrentBoosters().Count > x;
		
		
		// The quit button is hidden in Propellor mode and shown in every other mode.
		if(GameController.GetInstance().mode == GameMode.Propellor)
			quitBtn.SetActive(false);
		else
			quitBtn.SetActive(true);
	}
	
	void highlight(string item){
		// An unrecognised key falls back to highlighting the first ability button.
		btnIndex i = btnIndex.GA1;
		
		if(item == ga1_name)
			i = btnIndex.GA1;
		else if(item == ga2_name)
			i = btnIndex.GA2;
		else if(item == ga3_name)
			i = btnIndex.GA3;
		else if(item == "wing")
			i = btnIndex.WING;
		else if(item == "cbst")
			i = btnIndex.SPRINT;
		else if(item == "exp2")
			i = btnIndex.EXP2;
		else if(item == "rnd1")
			i = btnIndex.RB1;
		else if(item == "rnd2")
			i = btnIndex.RB2;
		
		

		// Loops over all eight enum values and swaps the sprite on each button's parent: the
		// chosen one gets the selected box and the rest get the plain box.
		for(int a=0; a < Enum.GetValues(typeof(btnIndex)).Length; a++){
			if(a == (int)i)
				btns[a].transform.parent.GetComponent<UISprite>().spriteName = "ui_itemsetect_box_selected";
			else
				btns[a].transform.parent.GetComponent<UISprite>().spriteName = "ui_itemsetect_box";
		}
	}
	
	/// <summary>
	/// Fills in the panel in stages: name and description with purchase state, button labels,
	/// price, highlight, booster slots, selected icon, and consumable prices. A key that matches
	/// nothing leaves the name and description labels as they were.
	/// </summary>
	void setElements(string item){
		
		//name + desc
		if(item == ga1_name){
			itemNameLabel.text = Strings.GlobalAbilityName(item) + " Lv" + ga1Lv_cached;
			itemDescLabel.text = Strings.GlobalAbilityDesc(item, ga1Lv_cached);
			
			// At max level the button is disabled, so enablePurchaseBtn shows the "Max Lv" label
			// instead of the "Upgrade" label.
			if(AccountController.GetInstance().isGlobalAbilityMaxLvl(ga1_name, ga1Lv_cached)){
				enablePurchaseBtn(false);
			}
			else{
				// The ability name becomes the button's parameter, with type purchase_upgrade.
				enablePurchaseBtn(true, MenuBtnType.purchase_upgrade, ga1_name);
			}
		}
		else if(item == ga2_name){
			itemNameLabel.text = Strings.GlobalAbilityName(item) + " Lv" + ga2Lv_cached;
			itemDescLabel.text = Strings.GlobalAbilityDesc(item, ga2Lv_cached);
			
			if(AccountController.GetInstance().isGlobalAbilityMaxLvl(ga2_name, ga2Lv_cached)){
				enablePurchaseBtn(false);
			}
			else{
				enablePurchaseBtn(true, MenuBtnType.purchase_upgrade, ga2_name);
			}
		}
		else if(item == ga3_name){
			itemNameLabel.text = Strings.GlobalAbilityName(item) + " Lv" + ga3Lv_cached;
			itemDescLabel.text = Strings.GlobalAbilityDesc(item, ga3Lv_cached);
			
			if(AccountController.GetInstance().isGlobalAbilityMaxLvl(ga3_name, ga3Lv_cached)){
				enablePurchaseBtn(false);
			}
			else{
				enablePurchaseBtn(true, MenuBtnType.purchase_upgrade, ga3_name);
			}
		}
		else if(item == "wing"){
			itemNameLabel.text = Strings.ConsumableName(item);
			itemDescLabel.text = Strings.ConsumableDesc(item);
			
			// A consumable can be bought only while its count is zero.
			if(wing_cached > 0){
				enablePurchaseBtn(false);
			}
			else{
				enablePurchaseBtn(true , MenuBtnType.purchase_item, "wing");
			}
		}
		else if(item == "cbst"){
			itemNameLabel.text = Strings.ConsumableName(item);
			itemDescLabel.text = Strings.ConsumableDesc(item);
			
			if(bst_cached > 0){
				enablePurchaseBtn(false);
			}
			else{
				enablePurchaseBtn(true, MenuBtnType.purchase_item, "cbst");
			}
		}
		else if(item == "exp2"){
			itemNameLabel.text = Strings.ConsumableName(item);
			itemDescLabel.text = Strings.ConsumableDesc(item);
			
			if(exp2_cached > 0){
				enablePurchaseBtn(false);
			}
			else{
				enablePurchaseBtn(true, MenuBtnType.purchase_item, "exp2");
			}
		}
		else if(item == "rnd1"){
			// The count is checked before indexing; an empty slot clears both labels. Random
			// boosters are never purchasable.
			if(DrawBoosterController.GetInstance().getCurrentBoosters().Count >= 1){
				string s = DrawBoosterController.GetInstance().getCurrentBoosters()[0];
				itemNameLabel.text = Strings.RandomBoosterName(s);
				itemDescLabel.text = Strings.RandomBoosterDesc(s);
			}
			else{
				itemNameLabel.text = string.Empty;
				itemDescLabel.text = string.Empty;
			}
			
			enablePurchaseBtn(false);
		}
		else if(item == "rnd2"){
			if(DrawBoosterController.GetInstance().getCurrentBoosters().Count >= 2){
				string s = DrawBoosterController.GetInstance().getCurrentBoosters()[1];
				itemNameLabel.text = Strings.RandomBoosterName(s);
				itemDescLabel.text = Strings.RandomBoosterDesc(s);
			}
			else{
				itemNameLabel.text = string.Empty;
				itemDescLabel.text = string.Empty;
			}
			
			enablePurchaseBtn(false);
		}


		//label
		if(item == ga1_name || item == ga2_name || item == ga3_name){
			purchaseBtn.gameObject.SetActive(true);
			// enablePurchaseBtn has already chosen which of these two labels is visible; this only
			// sets their text.
			purchaseBtnLabel.text = "Max Lv";
			pricingLabel.text = "Upgrade";
		}
		else if(item == "rnd1" || item == "rnd2"){
			// The purchase button is hidden entirely for drawn random boosters.
			purchaseBtn.gameObject.SetActive(false);
		}
		else{
			purchaseBtn.gameObject.SetActive(true);
			purchaseBtnLabel.text = "Purchased";
			pricingLabel.text = "Purchase";
		}

		

		//price
		PriceSingle price = GameController.GetInstance().getItemPrice(item);
		// Gems take priority: a price of 0 gems and 1500 gold shows "1,500" (N0 formatting,
		// grouped by culture) with the coin icon, and any positive gem price shows gems with the
		// gem icon.
		if(price.gems > 0){
			priceLabel.text  = GameController.GetInstance().getItemPrice(item).gems.ToString("N0");
			priceSprCoin.gameObject.SetActive(false);
			priceSprGem.gameObject.SetActive(true);
		}
		else {
			priceLabel.text  = GameController.GetInstance().getItemPrice(item).gold.ToString("N0");
			priceSprCoin.gameObject.SetActive(true);
			priceSprGem.gameObject.SetActive(false);
		}
		
		highlight(item);
		
		
		//draw boosters
		drawBtn.gameObject.SetActive(DrawBoosterController.GetInstance().getCurrentBoosters().Count == 0);
		// Slot 0 gets its sprite and collider when at least one booster is drawn, and slot 1 when
		// at least two are.
		if(DrawBoosterController.GetInstance().getCurrentBoosters().Count > 0){
			rndBstBtns[0].GetComponent<Collider>().enabled = true;
			rbSpr[0].spriteName = Strings.SpriteNames.Booster(DrawBoosterController.GetInstance().getCurrentBoosters()[0]);
			rbSpr[0].enabled = true;
		}
		else{
			rndBstBtns[0].GetComponent<Collider>().enabled = false;
			rbSpr[0].enabled = false;
		}
			
		
		if(DrawBoosterController.GetInstance().getCurrentBoosters().Count > 1){
			rndBstBtns[1].GetComponent<Collider>().enabled = true;
			rbSpr[1].spriteName = Strings.SpriteNames.Booster(DrawBoosterController.GetInstance().getCurrentBoosters()[1]);
			rbSpr[1].enabled = true;
		}
		else{
			rndBstBtns[1].GetComponent<Collider>().enabled = false;
			rbSpr[1].enabled = false;
		}

		//icon
		if(item == ga1_name){
			// Abilities use ability sprites; consumables and random boosters use booster sprites,
			// and random boosters are looked up by the drawn booster's key.
			selectedIcon.spriteName = Strings.SpriteNames.GA(ga1_name);
		}
		else if(item == ga2_name){
			selectedIcon.spriteName = Strings.SpriteNames.GA(ga2_name);
		}
		else if(item == ga3_name){
			selectedIcon.spriteName = Strings.SpriteNames.GA(ga3_name);
		}
		else if(item == "wing" || item == "cbst" || item == "exp2"){
			selectedIcon.spriteName = Strings.SpriteNames.Booster(item);
		}
		else if(item == "rnd1"){
			selectedIcon.spriteName = Strings.SpriteNames.Booster(DrawBoosterController.GetInstance().getCurrentBoosters()[0]);
		}
		else if(item == "rnd2"){
			selectedIcon.spriteName = Strings.SpriteNames.Booster(DrawBoosterController.GetInstance().getCurrentBoosters()[1]);
		}
		
		
		// Always shows the gem price, even when the gold price is the one in use.
		b1PriceLbl.text = GameController.GetInstance().getItemPrice("wing").gems.ToString("N0");
		b2PriceLbl.text = GameController.GetInstance().getItemPrice("cbst").gems.ToString("N0");
		b3PriceLbl.text = GameController.GetInstance().getItemPrice("exp2").gems.ToString("N0");
	}
	
	
	/// <summary>
	/// When enabling, turns on the color, scale and collider and sets the type and parameter the
	/// MenuBtn is given. When disabling, leaves type and parameter untouched and swaps which label
	/// is visible.
	/// </summary>
	void enablePurchaseBtn(bool b, MenuBtnType type = MenuBtnType.None, object parameter = null){
		if(b){
			purchaseBtn.GetComponent<UIButton>().UpdateColor(true, false);
			purchaseBtn.GetComponent<UIButtonScale>().enabled = true;
			purchaseBtn.GetComponent<Collider>().enabled = true;
			purchaseBtn.type = type;
			purchaseBtn.parameter = parameter;
			
			pricingLabel.gameObject.SetActive(true);
			purchaseBtnLabel.gameObject.SetActive(false);
		}
		else{
			purchaseBtn.GetComponent<UIButton>().UpdateColor(false, false);
			purchaseBtn.GetComponent<UIButtonScale>().enabled = false;
			purchaseBtn.GetComponent<Collider>().enabled = false;
			
			pricingLabel.gameObject.SetActive(false);
			purchaseBtnLabel.gameObject.SetActive(true);
		}
	}
	
	public delegate IEnumerator _Coroutine();

	
	
	/// <summary>
	/// Shown or hidden by _OnEnable according to the game mode.
	/// </summary>
	public GameObject quitBtn;
}

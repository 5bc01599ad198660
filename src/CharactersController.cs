/*
 * Buys, levels and selects characters and their "comp" skills in response to menu buttons, and
 * pops up a notice when a level-up crosses a character's level threshold. Each action coroutine
 * does the same steps in order. It quits if account data is not loaded, reloads it, checks the
 * price or cap, changes the account, saves, rebuilds the active item list, and then raises a
 * static event. Awake sets the singleton and subscribes to menu and level-up events; OnDestroy
 * undoes both and clears every static event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class CharactersController : MonoBehaviour{
#region Singleton
private static CharactersController _instance;
public static CharactersController GetInstance(){
return _instance;
}
#endregion
public static event Action<int,int> OnCharCompLvlUp;
public static event Action<int,int> OnCharLvlUp;
public static event Action<int> OnCharUnlocked;
public static event Action<int> OnCharCompUnlocked;
public static event Action<string> OnCharSelected;
void Awake(){
_instance=this;
MenuBtn.OnMenuBtn+=new Action<MenuBtnType,object>(onMenuBtn);
GameController.OnLvlUp+=new Action<int,int,int,int>(checkUnlockCharByLvl);
AchievementController.GetInstance().storeCharacterData();
}//End of Awake()
void OnDestroy(){
// The static events outlive this instance, so they are nulled here. This drops every listener,
// including those of other objects, so they are not called after a scene reload.
OnCharCompLvlUp=null;
OnCharLvlUp=null;
OnCharUnlocked=null;
OnCharCompUnlocked=null;
OnCharSelected=null;
// Removing a freshly made delegate works because delegates compare equal by target and method.
MenuBtn.OnMenuBtn-=new Action<MenuBtnType,object>(onMenuBtn);
GameController.OnLvlUp-=new Action<int,int,int,int>(checkUnlockCharByLvl);
}//End of OnDestroy()
// Use this for initialization
void Start(){
setCharActiveItems();
}//End of Start()
/// <summary>
/// The param type depends on the button. It is UnlockCharPrm for unlock_char and int for every
/// other type here, so a mismatched param throws on the cast.
/// </summary>
void onMenuBtn(MenuBtnType type,object param){
if(type==MenuBtnType.unlock_char){
StartCoroutine(tryUnlockChar((UnlockCharPrm)param));
}else if(type==MenuBtnType.unlock_char_comp){
StartCoroutine(tryUnlockCharComp((int)param));
}else if(type==MenuBtnType.lv_char){
StartCoroutine(tryLvlUpChar((int)param));
}else if(type==MenuBtnType.lv_char_comp){
StartCoroutine(tryLvlUpCharComp((int)param));
}else if(type==MenuBtnType.select_char){
StartCoroutine(setCurrentChar(AccountController.GetInstance().getOwnedCharFromCharNum((int)param)));
}//End if
}//End of onMenuBtn()
/// <summary>
/// Some characters unlock by player level and some by eng_snt. For example, charNum 3 needs eng_snt
/// of at least 50, and charNum 7 needs every stage completed. Character 1 and any unlisted number
/// are always purchasable.
/// </summary>
public bool isCharPurchaseUnlocked(int charNum){
switch(charNum){
case 2:return AccountController.GetInstance().Data.lvl>=15;
case 3:return AccountController.GetInstance().Data.eng_snt>=50;
case 4:return AccountController.GetInstance().Data.lvl>=30;
case 5:return AccountController.GetInstance().Data.eng_snt>=300;
case 6:return AccountController.GetInstance().Data.lvl>=50;
case 7:return StageInfoController.GetInstance().isAllStageCompleted(false);
default:return true;
}//End of switch
}//End of isCharPurchaseUnlocked()
public bool isCharMaxLvl(string charID){
// The cap of 10 matches the guard in tryLvlUpChar.
return Values.CharLvl(charID)>=10;
}//End of isCharMaxLvl()
public int lastCharNum(){
return 7;
}//End of lastCharNum()
public IEnumerator unlockChar(int charNum){
// Loading before writing means the save starts from the stored state, not from stale in-memory
// data.
yield return StartCoroutine(AccountController.GetInstance().loadData());
AccountController.GetInstance().setCharLvl(charNum,1);
yield return StartCoroutine(AccountController.GetInstance().saveData());
}//End of unlockChar()
IEnumerator tryUnlockChar(UnlockCharPrm prm){
// Without loaded data, the reload and save below would act on nothing, so the whole action is
// skipped.
if(!AccountController.GetInstance().DataLoaded)yield break;
yield return StartCoroutine(AccountController.GetInstance().loadData());
int charNum=prm.num;
PriceSingle price=PriceController.CharUnlock(charNum,prm.buyNow);
if(!PriceController.Instance.Buyable(price,true))yield break;
yield return StartCoroutine(PriceController.Instance.Buy(price));
AccountController.GetInstance().setCharLvl(charNum,1);
// Unlocking also makes the new character the selected one, at its level-1 ID.
AccountController.GetInstance().Data.charID=Values.CharID(charNum,1);
AccountController.GetInstance().PublicData.setCharNum(charNum);
yield return StartCoroutine(AccountController.GetInstance().saveData());
setCharActiveItems();
AudioController.GetInstance().PlaySE("ui_upgrade");
if(OnCharUnlocked!=null)OnCharUnlocked(charNum);
if(OnCharSelected!=null)OnCharSelected(Values.CharID(charNum,1));
}//End of tryUnlockChar()
IEnumerator tryUnlockCharComp(int charNum){
if(!AccountController.GetInstance().DataLoaded)yield break;
yield return StartCoroutine(AccountController.GetInstance().loadData());
int coins=AccountController.GetInstance().Data.gold;
int price=getUnlockCharCompPrice(charNum);
if(coins<price){
MenuController.GetInstance().ShowPopUp(Localization.instance.Get("Not Enough Coins"),string.Empty);
yield break;
}//End if
// Gold is taken from account data directly rather than through PriceController, so this path shows
// its own popup on shortfall.
AccountController.GetInstance().Data.gold-=price;
AccountController.GetInstance().setOwnedId("ps",charNum,1);
yield return StartCoroutine(AccountController.GetInstance().saveData());
setCharActiveItems();
if(OnCharCompUnlocked!=null)OnCharCompUnlocked(charNum);
}//End of tryUnlockCharComp()
IEnumerator tryLvlUpChar(int charNum){
if(!AccountController.GetInstance().DataLoaded)yield break;
yield return StartCoroutine(AccountController.GetInstance().loadData());
int lvl=Values.CharLvl(AccountController.GetInstance().getOwnedCharFromCharNum(charNum));
// A character already at level 10 is left as is; otherwise the price is for level lvl+1.
if(lvl>=10)yield break;
PriceSingle price=PriceController.CharUpgrade(charNum,lvl+1);
if(!PriceController.Instance.Buyable(price,true))yield break;
yield return StartCoroutine(PriceController.Instance.Buy(price));
AccountController.GetInstance().setCharLvl(charNum,lvl+1);
yield return StartCoroutine(AccountController.GetInstance().saveData());
setCharActiveItems();
AudioController.GetInstance().PlaySE("ui_upgrade");
if(OnCharLvlUp!=null)OnCharLvlUp(charNum,lvl+1);
}//End of tryLvlUpChar()
IEnumerator tryLvlUpCharComp(int charNum){
if(!AccountController.GetInstance().DataLoaded)yield break;
yield return StartCoroutine(AccountController.GetInstance().loadData());
int lvl=Values.CharCompLvl(AccountController.GetInstance().getOwnedCharSkillId(AccountController.GetInstance().getOwnedCharFromCharNum(charNum)));
// Comp levels stop at 8. The price is looked up by the current level, so going from level 1 to 2
// costs getLvlCharCompPrice(charNum,1).
if(lvl>=8)yield break;
int coins=AccountController.GetInstance().Data.gold;
int price=getLvlCharCompPrice(charNum,lvl);
if(coins<price){
MenuController.GetInstance().ShowPopUp(Localization.instance.Get("Not Enough Coins"),string.Empty);
yield break;
}//End if
AccountController.GetInstance().Data.gold-=price;
AccountController.GetInstance().setCharCompLvl(charNum,lvl+1);
yield return StartCoroutine(AccountController.GetInstance().saveData());
setCharActiveItems();
if(OnCharCompLvlUp!=null)OnCharCompLvlUp(charNum,lvl+1);
}//End of tryLvlUpCharComp()
public int getUnlockCharCompPrice(int charNum){
return 0;
}//End of getUnlockCharCompPrice()
/// <summary>
/// Characters 1 and 2 use a table for levels 1–7; other groups use a formula. Character 3 at level
/// 3 costs 7000+2*3000+1000=14000. Character 4 at level 2 costs 17000+2000=19000, and character 6
/// at level 1 costs 27000. Any level or character not covered falls through to 0.
/// </summary>
public int getLvlCharCompPrice(int charNum,int lvl){
if(charNum==1 || charNum==2){
switch(lvl){
case 1:return  500;
case 2:return  700;
case 3:return 1000;
case 4:return 1300;
case 5:return 1600;
case 6:return 1900;
case 7:return 2100;
}//End of switch
}else if(charNum==3){
return 7000+(lvl-1)*3000+((lvl>2)?1000:0);
}else if(charNum==4 || charNum==5){
return 17000+(lvl-1)*2000;
}else if(charNum==6 || charNum==7){
return 27000+(lvl-1)*2000+((lvl>2)?1000:0);
}//End if
return 0;
}//End of getLvlCharCompPrice()
/// <summary>
/// Only shows a congratulation pop-up for a level threshold just passed whose character is not yet
/// owned; it grants nothing.
/// </summary>
void checkUnlockCharByLvl(int lvl,int newLvl,int gold,int gems){
// The check needs lvl below and newLvl at or above each threshold, so a popup appears only on the
// crossing itself. One jump past several thresholds shows several popups. The thresholds 15, 30
// and 50 match isCharPurchaseUnlocked.
if(lvl<15 && newLvl>=15 && AccountController.GetInstance().getOwnedCharFromCharNum(2)==null){
MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("You have unlocked \n{0}."),Strings.CharName(2)),Localization.instance.Get("Congratulations!"));
}//End if
if(lvl<30 && newLvl>=30 && AccountController.GetInstance().getOwnedCharFromCharNum(4)==null){
MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("You have unlocked \n{0}."),Strings.CharName(4)),Localization.instance.Get("Congratulations!"));
}//End if
if(lvl<50 && newLvl>=50 && AccountController.GetInstance().getOwnedCharFromCharNum(6)==null){
MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("You have unlocked \n{0}."),Strings.CharName(6)),Localization.instance.Get("Congratulations!"));
}//End if
}//End of checkUnlockCharByLvl()
public bool tryUnlockCharByClear(){
return false;
}//End of tryUnlockCharByClear()
IEnumerator setCurrentChar(string id){
if(!AccountController.GetInstance().DataLoaded)yield break;
yield return StartCoroutine(AccountController.GetInstance().loadData());
AccountController.GetInstance().Data.charID=id;
// The public character number is derived from the ID, keeping it in step with Data.charID.
AccountController.GetInstance().PublicData.setCharNum(Values.CharNum(id));
yield return StartCoroutine(AccountController.GetInstance().saveData());
setCharActiveItems();
if(OnCharSelected!=null)OnCharSelected(id);
}//End of setCurrentChar()
void setCharActiveItems(){
List<string> items=GameController.GetInstance().getActivatedItems();
// Entries starting "p_" or "ps_" are dropped before the current ones are added. This keeps a
// single character ID, plus at most one skill, in the list.
items.RemoveAll(delegate(string itemId){return itemId.StartsWith("p_") || itemId.StartsWith("ps_");});
string id=AccountController.GetInstance().Data.charID;
items.Add(id);
// A null result means the character has no owned skill, so only the character ID is added.
string skill=AccountController.GetInstance().getOwnedCharSkillId(id);
if(skill!=null){
items.Add(skill);
}//End if
}//End of setCharActiveItems()
}//End of CharactersController

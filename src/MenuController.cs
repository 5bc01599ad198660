/*
 * Keeps a stack of UI screens in ownedViews, with the last entry as the top, and announces every
 * change through static events that view components subscribe to. AddView, RemoveView and the pop
 * methods run as coroutines on this object that wait until account data has loaded, unless forced.
 * Button presses arrive at onMenuBtn, which turns each button type into a stack change or an
 * event. Popups are shown one at a time from a queue. Confirm and plain dialogs are coroutines
 * that hold a flag until a button callback clears it. Game state changes are reduced to the Title
 * or Playing view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Screen identifiers kept in the view stack. None is what GetTopView returns for an empty stack
/// and stands for "no view" in OnViewChanged.
/// </summary>
public enum UIViewType
{
	Title,
	Title_Main,
	Setting,
	Playing,
	Stage_select,
	Stage_info,
	Invite,
	Gift,
	Collection,
	Collection_info,
	Draw_booster,
	Draw_comp,
	Draw_equ,
	Draw_skill,
	Stage_select2,
	Craft,
	Item_select,
	Item_select2,
	Material,
	Shop2,
	Result,
	Result_clear,
	Result_clear2,
	Tell,
	Popup,
	Dialog,
	Confirm,
	Resurrect,
	Wing,
	Loading,
	Meter,
	Option,
	Char_Intro,
	Pause,
	Character,
	Component,
	Component_info,
	Equipments,
	Equipment_info,
	Skills,
	Skill_info,
	Energy,
	Coin,
	Gem,
	Menu_energy,
	Mail,
	Achievement,
	Energy_request,
	Resume,
	Lvl_popup,
	Picture_popup,
	Connecting,
	Dummy,
	None,
	Title_splash,
	MailPopup,
	Gift_draw,
	Gem_promote,
	In_game,
	Draw_booster_result,
	Draw_equ_result
}

public class MenuController : MonoBehaviour
{
	/// <summary>
	/// Checked when the confirm_positive_condition button is pressed; returning false keeps the
	/// confirm dialog open.
	/// </summary>
	public delegate bool delegateConfirmPositiveCondition();
	
	/// <summary>
	/// Static so subscribers need no instance reference; every raise in this class checks for null
	/// first, because an event with no subscribers is null.
	/// </summary>
	public static Action<UIPropertyType, object> OnPropertyChanged;
	/// <summary>
	/// Arguments are (old, new), each already reduced by getViewTypeFromState to Title or Playing.
	/// </summary>
	public static Action<UIViewType, UIViewType> OnViewChanged;
	public static Action<UIViewType> OnViewAdded;
	public static Action<UIViewType> OnViewRemoved;
	/// <summary>
	/// Raised when a view becomes the top again after a pop, or when a queued popup text is shown
	/// again in the same Popup slot.
	/// </summary>
	public static Action<UIViewType> OnViewOpened;
	/// <summary>
	/// Raised for the current top when another view is pushed over it with closeLastView; the
	/// closed view stays on the stack underneath.
	/// </summary>
	public static Action<UIViewType> OnViewClosed;
	public static Action<UIViewType, bool> OnEnableView;
	public static Action<UIViewType, bool> OnViewTweeningFinish;
	public static Action<string> OnStageSelected;
	public static Action<string> OnStageConfirmed;
	public static Action<string> OnSelectedItem;
	public static Action<string> OnSelectedGA;
	public static Action<List<Values.CS_TYPE>> OnStageStart;
	public static Action<string> OnPurchaseItem;
	public static Action<string> OnPurchaseGlobalAbilityUpgrade;
	public static Action<int> OnStartDrawBooster;
	public static Action<string> OnUseConsumable;
	public static Action OnStageRestart;
	public static Action OnPause;
	public static Action OnResume;
	public static Action OnStageEnd;
	public static Action OnRunReturnTitle;
	public static Action OnTutorial;
	public static Action OnGuestLogin;
	
	/// <summary>
	/// Only gates updates to existing entries in changeProperty; addProperty appends a watch entry
	/// whatever this is set to.
	/// </summary>
	public bool watchProperties = false;
	
	/// <summary>
	/// When true, addView silently drops non-forced adds, even though AddView has already returned
	/// true.
	/// </summary>
	public bool BlockUIs { get; set; }
	
	// to check in debug
	public UIViewType currentView;
	/// <summary>
	/// Set by each ShowConfirmDialog call and cleared once the condition passes.
	/// </summary>
	public delegateConfirmPositiveCondition confirmPositiveCondition;
	
	static MenuController _instance;
	
	public string popupTitle;
	public string popupText;
	public string popupSpriteName;
	
	public string confirmTitle;
	public string confirmText;
	public string confirmPositive;
	public string confirmNegative;
	/// <summary>
	/// showingConfirmDialog lets only one confirm dialog run at a time; pendingConfirm is the wait
	/// flag that button callbacks clear.
	/// </summary>
	bool showingConfirmDialog;
	bool pendingConfirm;
	/// <summary>
	/// Holds the answer after the confirm coroutine ends, so a caller that yields on it can read
	/// the result afterwards.
	/// </summary>
	public bool confirmResponse;
	
	public string dialogTitle;
	public string dialogText;
	public string dialogPositive;
	/// <summary>
	/// Same pairing as the confirm flags: one dialog at a time, and pendingDialog is cleared by the
	/// confirm_dialog button.
	/// </summary>
	bool showingDialog;
	bool pendingDialog;
	
	Dictionary<UIPropertyType, object> _dict_properties = new Dictionary<UIPropertyType, object>();
	public List<UIPropertyWatch> list_watch_properties = new List<UIPropertyWatch>();
	
	/// <summary>
	/// Last element is the top view. Types are unique: AddView refuses a type that is already
	/// present.
	/// </summary>
	public List<UIViewType> ownedViews = new List<UIViewType>();
	/// <summary>
	/// Types whose addView coroutine is still waiting for data; AddView checks this list so
	/// repeated calls during the wait start no second coroutine.
	/// </summary>
	List<UIViewType> addingViews = new List<UIViewType>();
	/// <summary>
	/// Parallel queues, where index i of the text list belongs with index i of the title list. Both
	/// are always added to and removed from together.
	/// </summary>
	List<string> pendingPopupText = new List<string>();
	List<string> pendingPopupTitle = new List<string>();
	
	/// <summary>
	/// Property selected by the debug console through c_prop and used by c_val.
	/// </summary>
	UIPropertyType c_type;
	
	/// <summary>
	/// Falls back to a scene search when Awake has not run yet or the instance was destroyed;
	/// returns null if no MenuController exists in the scene.
	/// </summary>
	public static MenuController GetInstance()
	{
		if(_instance == null)
		{
			_instance = FindObjectOfType(typeof(MenuController)) as MenuController;
			if (!_instance)
			{
			}
		}
		
		return _instance;
	}

	/// <summary>
	/// A key that is missing and a key stored with a null value both return null, so callers cannot
	/// tell the two apart.
	/// </summary>
	public object GetProperty(UIPropertyType type)
	{
		if(!_dict_properties.ContainsKey(type))
		{
			return null;
		}
		return _dict_properties[type];
	}
	
	// --------------------------------------------------------

	// Use this for initialization
	void Awake()
	{
		// Set before listeners are added so that handlers reaching GetInstance find this object.
		_instance = this;
		
		addListeners();
		
		// don't destroy this object on scene loading
		DontDestroyOnLoad (this.transform.gameObject);
		// Before each scene load the stack is emptied, so views from the previous scene do not
		// remain owned.
		OnBeforeSceneLoad.Activate += OnBeforeLevelWasLoaded;
	}
	
	void OnBeforeLevelWasLoaded()
	{
		ownedViews.Clear();
		if(OnViewChanged != null)
			OnViewChanged(UIViewType.None, UIViewType.Title);
	}
	
	// Use this for destroy this object
	void OnDestroy()
	{
		_instance = null;
		
		removeListeners();
		StopAllCoroutines();
	}
	
	#region SCENE
	
	void OnLevelWasLoaded()
	{
	}
	
	#endregion
	
	// Use this for initialization
	void Start()
	{
		// Announces the initial Title view once subscribers have had their own Awake.
		if(OnViewChanged != null)
			OnViewChanged(UIViewType.None, UIViewType.Title);
	}
	
	void addListeners()
	{
		GameController.OnGameStateChanged += HandleGameControllerOnGameStateChanged;
		// Keeps the last selected stage id for DrawStageInfo.
		OnStageSelected += delegate(string obj) {
			d_stageInfo_init_id = obj;
		};
		OnSelectedItem += delegate(string obj) {
			d_itemSelected = obj;
		};
		
		// The draw result view is pushed over the drawing view without closing it.
		DrawBoosterController.OnFinishedDrawing += delegate(int amount) {
			AddView(UIViewType.Draw_booster_result, false);
		};
		
		// When a Popup or Lvl_popup finishes its close transition and texts are queued, the next
		// text and title are dequeued and the same slot is reopened. Example: ShowPopUp("A") then
		// ShowPopUp("B"): B is queued, and closing A through PopView only raises OnViewClosed.
		// This handler then sets popupText to "B" and raises OnViewOpened(Popup). Closing B with
		// an empty queue pops normally.
		UIViewComponent.OnTransitionFinished_off += delegate(UIViewType obj) {
			if(obj == UIViewType.Popup || obj == UIViewType.Lvl_popup)
			{
				if(pendingPopupText.Count > 0)
				{
					popupText = pendingPopupText[0];
					pendingPopupText.RemoveAt(0);
					
					popupTitle = pendingPopupTitle[0];
					pendingPopupTitle.RemoveAt(0);
					
					// Overwrites the top entry instead of pushing, so the stack holds at most one
					// popup; a Lvl_popup slot turns into Popup here.
					ownedViews[ownedViews.Count - 1] = UIViewType.Popup;
					if(OnViewOpened != null)
						OnViewOpened(UIViewType.Popup);
				}
			}
		};
		
		MenuBtn.OnMenuBtn += onMenuBtn;
	}
	
	void HandleGameControllerOnGameStateChanged (GameController.gameState oldState, GameController.gameState currentState)
	{
		// The view is compared before and after, so state changes inside the same group, such as
		// playing to pause, raise nothing.
		UIViewType previousView = currentView;
		
		currentView = getViewTypeFromState(currentState);
		
		if(currentView != previousView)
		{
			if(OnViewChanged != null)
			{
				OnViewChanged(getViewTypeFromState(oldState), getViewTypeFromState(currentState));
			}
			
			// Guest mode stays on the bare title without the Title_Main view.
			if (currentState == GameController.gameState.title && GameController.GetInstance().mode != GameMode.Guest)
			{
				AddView(UIViewType.Title_Main);
			}
		}
	}
	/// <summary>
	/// playing and pause map to Playing; every other state maps to Title.
	/// </summary>
	private UIViewType getViewTypeFromState(GameController.gameState state)
	{
		switch(state)
		{
			case GameController.gameState.playing:
			case GameController.gameState.pause:
				return UIViewType.Playing;
			default:
				return UIViewType.Title;
		}
	}
	void removeListeners()
	{
		GameController.OnGameStateChanged -= HandleGameControllerOnGameStateChanged;
		MenuBtn.OnMenuBtn -= onMenuBtn;
		OnBeforeSceneLoad.Activate -= OnBeforeLevelWasLoaded;
	}

	/// <summary>
	/// Does nothing when the key already exists. obj must be non-null because ToString is called on
	/// it for the watch entry.
	/// </summary>
	void addProperty(UIPropertyType property, object obj)
	{
		if(_dict_properties.ContainsKey(property))
			return;
		
		_dict_properties.Add(property, obj);
		
		if(OnPropertyChanged != null)
			OnPropertyChanged(property, obj);
		
		UIPropertyWatch watch = new UIPropertyWatch();
		watch.name = property.ToString();
		watch.value = obj.ToString();
		list_watch_properties.Add(watch);
	}
	
	/// <summary>
	/// A first write goes through addProperty; later writes replace the value and raise
	/// OnPropertyChanged again.
	/// </summary>
	void changeProperty(UIPropertyType property, object obj)
	{
		if(!_dict_properties.ContainsKey(property))
		{
			addProperty(property, obj);
			return;
		}
		
		_dict_properties[property] = obj;
		
		if(OnPropertyChanged != null)
			OnPropertyChanged(property, obj);
		
		if(watchProperties)
		{
			foreach(UIPropertyWatch watch in list_watch_properties)
			{
				// Watch entries are matched by the enum name string, and only the first match is
				// updated.
				if(watch.name.ToString() == property.ToString())
				{
					watch.value = obj.ToString();
					break;
				}
			}
		}
	}
	
	// return false when the view type already owned or still being added
	public bool AddView(UIViewType type, bool closeLastView = true, bool force = false)
	{
		// Checking addingViews as well blocks a second add of a view whose coroutine is still
		// waiting for data.
		if(ownedViews.Contains(type) || addingViews.Contains(type))
			return false;
		
		StartCoroutine(addView(type, closeLastView, force));
		return true;
	}
	
	IEnumerator addView(UIViewType type, bool closeLastView = true, bool force = false)
	{
		// The BlockUIs check comes before addingViews.Add, so a dropped view never blocks later
		// adds of the same type.
		if(BlockUIs && !force)
			yield break;
		
		addingViews.Add(type);
		// force skips the data wait, so the view is pushed in the same frame.
		while(!AccountController.GetInstance().DataLoaded && !force)
		{
			yield return null;
		}
		addingViews.Remove(type);
		
		// Raised before the push, so GetTopView still returns the view being covered.
		if(closeLastView && OnViewClosed != null && GetTopView() != UIViewType.None)
			OnViewClosed(GetTopView());
		
		ownedViews.Add(type);
		
		if(OnViewAdded != null)
			OnViewAdded(type);
	}
	
	// return false when the view not owned
	public bool RemoveView(UIViewType type, bool force = false)
	{
		if(!ownedViews.Contains(type))
			return false;
		
		StartCoroutine(removeView(type, force));
		return true;
	}
	
	IEnumerator removeView(UIViewType type, bool force = false)
	{
		while(!AccountController.GetInstance().DataLoaded && !force)
		{
			yield return null;
		}
		
		// List.Remove drops the first match; AddView keeps types unique, so this is the only one.
		ownedViews.Remove(type);
		
		if(OnViewRemoved != null)
			OnViewRemoved(type);
	}
	
	public bool ContainsView(UIViewType type)
	{
		return ownedViews.Contains(type);
	}
	
	public UIViewType GetTopView()
	{
		if(ownedViews.Count > 0)
			return ownedViews[ownedViews.Count - 1];
		else
			return UIViewType.None;
	}
	
	// false: don't open last view, revert back to the game
	public void PopView(bool openLastView = true)
	{
		if(GetTopView() == UIViewType.Popup || GetTopView() == UIViewType.Lvl_popup)
		{
			if(pendingPopupText.Count > 0)
			{
				if(OnViewClosed != null)
					OnViewClosed(GetTopView());
				return;
			}
		}
		
		StartCoroutine(popView(openLastView));
	}
	
	/// <summary>
	/// Always waits for data, with no force option. An empty stack removes nothing, and
	/// openLastView reopens whatever becomes the top.
	/// </summary>
	IEnumerator popView(bool openLastView)
	{
		while(!AccountController.GetInstance().DataLoaded)
		{
			yield return null;
		}
		
		if(ownedViews.Count > 0)
		{
			UIViewType type = ownedViews[ownedViews.Count - 1];
			ownedViews.RemoveAt(ownedViews.Count - 1);
			
			if(OnViewRemoved != null)
				OnViewRemoved(type);
		}
		
		if(openLastView && OnViewOpened != null && GetTopView() != UIViewType.None)
			OnViewOpened(GetTopView());
	}
	
	public void PopAllViews()
	{
		StartCoroutine(popAllViews());
	}
	
	IEnumerator popAllViews()
	{
		while(!AccountController.GetInstance().DataLoaded)
		{
			yield return null;
		}
		
		// Removes from the top down, so OnViewRemoved fires in the reverse order of adding; no
		// view is reopened.
		for(int i = ownedViews.Count - 1; i >= 0; i--)
		{
			UIViewType type = ownedViews[i];
			ownedViews.RemoveAt(i);
			
			if(OnViewRemoved != null)
				OnViewRemoved(type);
		}
	}
	
	public void PopAndAddView(UIViewType type)
	{
		StartCoroutine(popAndAddView(type));
	}
	
	/// <summary>
	/// Waits for the pop to finish before checking the new top. Example: stack [Coin, Gem] and
	/// to_coins pops Gem; Coin is now the top, so it is reopened rather than added twice.
	/// </summary>
	IEnumerator popAndAddView(UIViewType type)
	{
		// invoke view removed
		yield return StartCoroutine(popView(false));
		// invoke view opened or add view
		if(GetTopView() == type)
		{
			if(OnViewOpened != null)
				OnViewOpened(type);
		}
		else
			AddView(type, false);
	}
	
	/// <summary>
	/// Only one popup is on the stack at a time. While a Popup or Lvl_popup is on top, or a Popup
	/// is still being added, further texts are queued and shown in order as each one closes.
	/// </summary>
	public void ShowPopUp(string text, string title = "")
	{
		if(GetTopView() != UIViewType.Popup && GetTopView() != UIViewType.Lvl_popup && !addingViews.Contains(UIViewType.Popup))
		{
			// Pauses the run first through game_pause, which does nothing while the player is dead
			// or dying.
			if(GameController.GetInstance() != null && GameController.GetCurrentGameState() == GameController.gameState.playing)
				onMenuBtn(MenuBtnType.game_pause, null);
			
			popupText = text;
			popupTitle = title;
			AddView(UIViewType.Popup, false);
		}
		else
		{
			pendingPopupText.Add(text);
			pendingPopupTitle.Add(title);
		}
	}

	/// <summary>
	/// Not queued like ShowPopUp; it writes the same popupText and popupTitle fields and adds
	/// Picture_popup without closing the view below.
	/// </summary>
	public void ShowPicturePopup(string text, string spriteName, string title = "")
	{
		if(GameController.GetInstance() != null && GameController.GetCurrentGameState() == GameController.gameState.playing)
			onMenuBtn(MenuBtnType.game_pause, null);
		
		popupText = text;
		popupTitle = title;
		popupSpriteName = spriteName;
		AddView(UIViewType.Picture_popup, false);
	}
	
	/// <summary>
	/// Waits for any earlier confirm to finish, then forces the add so BlockUIs and the data wait
	/// are skipped. It then waits until a confirm button or CloseConfirmDialog clears
	/// pendingConfirm. With closeLastView the view below was closed, and PopView removes the dialog
	/// and reopens that view. Otherwise the dialog is removed by type. The answer is left in
	/// confirmResponse.
	/// </summary>
	public IEnumerator ShowConfirmDialog(string message, string positiveButton, string negativeButton, string title = "", UIViewType type = UIViewType.Confirm, delegateConfirmPositiveCondition positiveCondition = null, bool closeLastView = false)
	{
		while(showingConfirmDialog)
		{
			yield return null;
		}
		
		if(GameController.GetInstance() != null && GameController.GetCurrentGameState() == GameController.gameState.playing)
			onMenuBtn(MenuBtnType.game_pause, null);
		
		showingConfirmDialog = true;
		
		confirmText = message;
		confirmPositive = positiveButton;
		confirmNegative = negativeButton;
		confirmTitle = title;
		pendingConfirm = true;
		confirmPositiveCondition = positiveCondition;
		
		AddView (type, closeLastView, true);
		
		while(pendingConfirm)
		{
			yield return null;
		}
		
		if(closeLastView)
			PopView();
		else
			RemoveView (type, true);
		
		showingConfirmDialog = false;
	}
	
	/// <summary>
	/// Same flow as ShowConfirmDialog with a single button. When closeable is false, the dialog
	/// stays on the stack and showingDialog stays true, so any later ShowDialog call waits until
	/// that flag is cleared.
	/// </summary>
	public IEnumerator ShowDialog(string message, string positiveButton, string title, bool closeable = true)
	{
		while(showingDialog)
		{
			yield return null;
		}
		
		if(GameController.GetInstance() != null && GameController.GetCurrentGameState() == GameController.gameState.playing)
			onMenuBtn(MenuBtnType.game_pause, null);
		
		showingDialog = true;
		
		dialogText = message;
		dialogPositive = positiveButton;
		dialogTitle = title;
		pendingDialog = true;
		
		AddView (UIViewType.Dialog, false, true);
		
		while(pendingDialog)
		{
			yield return null;
		}
		
		if(closeable)
		{
			RemoveView (UIViewType.Dialog, true);
			showingDialog = false;
		}
	}
	
	// Callback

	public void onMenuBtn(MenuBtnType type, object parameter)
	{
		switch(type)
		{
			case MenuBtnType.community_page:
				Application.OpenURL(Values.CommunityPageUrl());
				break;
			case MenuBtnType.privacy_policy:
				Application.OpenURL(Values.PrivacyPolicyPageUrl());
				break;
			case MenuBtnType.customer_service:
				// These three buttons only report a named app event and change no view.
				Muneris.AppEvent.AppEvents.Report("customersupport");
				break;
			case MenuBtnType.more_apps:
				Muneris.AppEvent.AppEvents.Report("moreapps");
				break;
			case MenuBtnType.offer:
				Muneris.AppEvent.AppEvents.Report("offers");
				break;
			case MenuBtnType.tutorial:
				if(OnTutorial != null) OnTutorial();
				break;
			case MenuBtnType.guest_login:
				if(OnGuestLogin != null) OnGuestLogin();
				break;
			case MenuBtnType.send_all:
				// Started on this object, so the request coroutine stops when StopAllCoroutines
				// runs in OnDestroy.
				StartCoroutine(RequestsController.Instance.sendEnergyToAll());
				break;
			case MenuBtnType.receive_all:
				StartCoroutine(RequestsController.Instance.receiveAll());
				break;
			case MenuBtnType.to_coins:
				// Coming from the gem store, the Gem view is replaced by Coin instead of stacking
				// both.
				if(GetTopView() == UIViewType.Gem)
					PopAndAddView(UIViewType.Coin);
				else
					AddView(UIViewType.Coin);
				break;
			case MenuBtnType.app_quit:
				Application.Quit();
				break;
			case MenuBtnType.energy_request:
				AddView(UIViewType.Energy_request);
				break;
			case MenuBtnType.to_gems:
				AddView(UIViewType.Gem);
				break;
			case MenuBtnType.to_mail:
				AddView(UIViewType.Mail);
				break;
			case MenuBtnType.to_energy:
				AddView(UIViewType.Energy);
				break;
			case MenuBtnType.to_option:
				AddView(UIViewType.Option);
				break;
			case MenuBtnType.to_invite:
				AddView(UIViewType.Invite);
				break;
			case MenuBtnType.to_gift:
				AddView(UIViewType.Gift);
				break;
			case MenuBtnType.to_stage_select:
				AddView(UIViewType.Stage_select);
				break;
			case MenuBtnType.to_achievement:
				AddView(UIViewType.Achievement);
				break;
			case MenuBtnType.to_character:
				AddView(UIViewType.Character);
				break;
			case MenuBtnType.to_components:
				AddView(UIViewType.Component);
				break;
			case MenuBtnType.to_equ:
				AddView(UIViewType.Equipments);
				break;
			case MenuBtnType.to_skill:
				AddView(UIViewType.Skills);
				break;
			case MenuBtnType.to_collection:
				AddView(UIViewType.Collection);
				break;
			case MenuBtnType.to_collection_info:
				AddView(UIViewType.Collection_info, false);
				break;
			case MenuBtnType.to_comp_info:
				// The info controller is filled before the view is added, so the view has its data
				// when it opens.
				ComponentInfoViewController.GetInstance().setElements((int)parameter);
				AddView(UIViewType.Component_info);
				break;
			case MenuBtnType.to_draw_comp:
				AddView(UIViewType.Draw_comp);
				break;
			case MenuBtnType.to_propeller:
				PropellerExample.GetInstance().Launch();
				break;
			case MenuBtnType.to_equ_info:
				EquipmentInfoViewController.GetInstance().setElements((int)parameter);
				AddView(UIViewType.Equipment_info);
				break;
			case MenuBtnType.to_draw_equ:
				AddView(UIViewType.Draw_equ);
				break;
			case MenuBtnType.to_skill_info:
				SkillInfoViewController.GetInstance().setElements((int)parameter);
				AddView(UIViewType.Skill_info);
				break;
			case MenuBtnType.to_tell:
				AddView(UIViewType.Tell);
				break;
			case MenuBtnType.to_stage_info:
				// Selecting a stage here also confirms it and goes straight to Item_select;
				// stage_confirm only confirms it.
				if(OnStageSelected != null) OnStageSelected(parameter as string);
				if(OnStageConfirmed != null) OnStageConfirmed(parameter as string);
				AddView(UIViewType.Item_select);
				break;
			case MenuBtnType.stage_confirm:
				if(OnStageConfirmed != null) OnStageConfirmed(parameter as string);
				AddView(UIViewType.Item_select);
				break;
			case MenuBtnType.select_GA:
				if(OnSelectedGA != null) OnSelectedGA(parameter as string);
				break;
			case MenuBtnType.select_item:
				if(OnSelectedItem != null) OnSelectedItem(parameter as string);
				break;
			case MenuBtnType.draw_booster:
				AddView(UIViewType.Draw_booster);
				break;
			case MenuBtnType.purchase_upgrade:
				if(OnPurchaseGlobalAbilityUpgrade != null) OnPurchaseGlobalAbilityUpgrade(parameter as string);
				break;
			case MenuBtnType.purchase_item:
				if(OnPurchaseItem != null) OnPurchaseItem(parameter as string);
				break;
			case MenuBtnType.stage_start:
				if(OnStageStart != null) OnStageStart(parameter as List<Values.CS_TYPE>);
				break;
			case MenuBtnType.game_pause:
				// Pause is refused while the player is dead or dying, and then nothing is added. A
				// GameController with a current player must exist.
				if(GameController.GetInstance().getCurrentPlayer().currentAction == PlayerController.playerAction.dead
				|| GameController.GetInstance().getCurrentPlayer().currentAction == PlayerController.playerAction.dying)
					break;
				if(OnPause != null) OnPause();
				AddView(UIViewType.Pause, false);
				break;
			case MenuBtnType.game_boost:
				if(OnUseConsumable != null) OnUseConsumable("cbst");
				break;
			case MenuBtnType.game_wings:
				if(OnUseConsumable != null) OnUseConsumable("wing");
				break;
			case MenuBtnType.game_resume:
				// Pops Pause without reopening the view below, then resumes the run.
				PopView(false);
				if(OnResume != null) OnResume();
				break;
			case MenuBtnType.game_resume_countdown:
				// Replaces the Pause view with the Resume countdown view.
				PopAndAddView(UIViewType.Resume);
				break;
			case MenuBtnType.game_restart:
				if(OnStageRestart != null) OnStageRestart();
				break;
			case MenuBtnType.game_quit:
				if(OnStageEnd != null) OnStageEnd();
				break;
			case MenuBtnType.to_result:
				PopAndAddView(UIViewType.Result);
				break;
			case MenuBtnType.to_title_from_game:
				PopAllViews();
				if(OnRunReturnTitle != null) OnRunReturnTitle();
				break;
			case MenuBtnType.pop_view:
				PopView();
				break;
			case MenuBtnType.start_draw_booster:
				if(OnStartDrawBooster != null) OnStartDrawBooster((int)parameter);
				break;
			case MenuBtnType.confirm_positive:
				// Both buttons end the wait in ShowConfirmDialog; the answer is read afterwards
				// from confirmResponse.
				pendingConfirm = false;
				confirmResponse = true;
				break;
			case MenuBtnType.confirm_negative:
				pendingConfirm = false;
				confirmResponse = false;
				break;
			case MenuBtnType.confirm_positive_condition:
				// A null condition always passes. A false result leaves the dialog pending, so the
				// press has no effect.
				if(confirmPositiveCondition == null || confirmPositiveCondition())
				{
					confirmPositiveCondition = null;
					pendingConfirm = false;
					confirmResponse = true;
				}
				break;
			case MenuBtnType.confirm_dialog:
				pendingDialog = false;
				break;
		}
	}
	
	
	
	#region DEBUG_CONSOLE
	
	/// <summary>
	/// Debug console helper. Enum.IsDefined with a string matches exact, case-sensitive names; an
	/// unknown name sets invalid so c_val refuses to write.
	/// </summary>
	public void c_prop(string type)
	{
		if(Enum.IsDefined(typeof(UIPropertyType), type))
		{
			c_type = (UIPropertyType)Enum.Parse(typeof(UIPropertyType), type);
			LogController.Log("set c_type to " + c_type);
		}
		else
		{
			c_type = UIPropertyType.invalid;
			LogController.Log("name not defined for UIPropertyType");
		}
	}
		
	/// <summary>
	/// obj must be non-null because it is logged through ToString before being stored.
	/// </summary>
	public void c_val(object obj)
	{
		if(c_type != UIPropertyType.invalid)
		{
			LogController.Log("change property " + c_type + " to " + obj.ToString());
			changeProperty(c_type, obj);
		}
		else
			LogController.Log("property invalid, set using c_prop");
	}
	
	public void c_addView(string view)
	{
		if(Enum.IsDefined(typeof(UIViewType), view))
		{
			// A false result also covers a view that is still waiting to be added, although the
			// log only says it is already owned.
			if(AddView((UIViewType)Enum.Parse(typeof(UIViewType), view)))
				LogController.Log("adding view: " + view);
			else
				LogController.Log("view already owned");
		}
		else
		{
			LogController.Log("name not defined for UIViewType");
		}
	}
	
	public void c_removeView(string view)
	{
		if(Enum.IsDefined(typeof(UIViewType), view))
		{
			if(RemoveView((UIViewType)Enum.Parse(typeof(UIViewType), view)))
				LogController.Log("removing view: " + view);
			else
				LogController.Log("view not owned");
		}
		else
		{
			LogController.Log("name not defined for UIViewType");
		}
	}
	#endregion

	void _OnGUI()
	{
		// The menu is drawn only when the stack is empty and the game is at the title; a view on
		// the stack draws nothing here.
		if(GetTopView() != UIViewType.None)
		{
			switch(GetTopView())
			{
			case UIViewType.Stage_select:
				break;
			case UIViewType.Stage_info:
				break;
			case UIViewType.Item_select:
				break;
			case UIViewType.Pause:
				break;
			case UIViewType.Result:
				break;
			case UIViewType.Result_clear:
				break;
			case UIViewType.Option:
				break;
			default:
				break;
			}
		}
		else
		{
			if(GameController.GetCurrentGameState() == GameController.gameState.title)
				DrawTitle();
			else if(GameController.GetCurrentGameState() == GameController.gameState.playing)
			{
			}
			else if(GameController.GetCurrentGameState() == GameController.gameState.pause)
			{
			}
		}
	}
	
	void DrawTemp()
	{
		GUILayout.BeginVertical();
		if(GUILayout.Button("Back"))
		{
			PopView();
		}
		GUILayout.EndVertical();
	}
	
	void DrawTitle()
	{
		GUILayout.BeginVertical();
		{
			if(GUILayout.Button("Quit"))
			{
				Application.Quit();
			}
		}
		GUILayout.EndVertical();
	}
	
	public string d_popupMsg;
	/// <summary>
	/// Shows d_popupMsg, which is separate from the popupText used by ShowPopUp.
	/// </summary>
	void DrawPopup()
	{
		GUILayout.BeginVertical();
		GUILayout.Label(d_popupMsg);
		if(GUILayout.Button("Back"))
		{
			PopView();
		}
		GUILayout.EndVertical();
	}
		
	/// <summary>
	/// Stage ids are strings and are shown in the order of this array.
	/// </summary>
	string selectedStage = "1";
	Vector2 d_v2StageSel = Vector2.zero;
	string[] stages = {
		"1",
		"2",
		"3",
		"4",
		"4.01",
		"4.02",
		"5",
		"6",
		"6.01",
		"6.02",
		"7",
		"7.01",
		"8",
		"8.01",
		"8.02",
		"9",
		"9.01",
		"10",
		"10.01",
		"11",
		"11.01",
		"11.02",
		"12",
		"12.01",
		"12.02",
		"13",
		"13.01",
		"14",
		"14.01",
		"14.02",
		"15",
		"15.01",
		"15.02",
		"16",
		"17",
		"18",
		"19",
		"20",
		"21",
		"22",
		"EX1"
	};
	/// <summary>
	/// The suffix checks cleared first, so a cleared stage never shows Locked. Example: a cleared
	/// "4.01" shows "4.01 (Cleared)". A locked button can be clicked but does nothing.
	/// </summary>
	void DrawStageSelect()
	{
		GUILayout.BeginVertical();
		d_v2StageSel = GUILayout.BeginScrollView(d_v2StageSel);
		for(int i = 0; i < stages.Length; i++)
		{
			string label = stages[i];
			
			// The stage status is looked up for each stage on every GUI pass.
			StageStatus status = StageInfoController.GetInstance().getStageStatus(stages[i]);
			if(status.cleared)
				label += " (Cleared)";
			else if(!status.unlocked)
				label += " (Locked)";
			
			if(GUILayout.Button(label))
			{
				if(status.unlocked)
				{
					selectedStage = stages[i];
					if(OnStageSelected != null) OnStageSelected(stages[i]);
					AddView(UIViewType.Stage_info);
				}
			}
		}
		
		GUILayout.EndScrollView();
		
		if(GUILayout.Button("Back"))
		{
			PopView();
		}
		GUILayout.EndVertical();
	}
	/// <summary>
	/// Updated by the OnStageSelected listener. RUN confirms selectedStage instead, which only
	/// DrawStageSelect sets.
	/// </summary>
	string d_stageInfo_init_id = "1";
	void DrawStageInfo()
	{
		GUILayout.BeginVertical();
		
		StageInfo stageInfo = StageInfoController.GetInstance().getStageInfo(d_stageInfo_init_id);
		GUILayout.Label(stageInfo.ID);
		
		if(GUILayout.Button("RUN"))
		{
			if(OnStageConfirmed != null) OnStageConfirmed(selectedStage);
			AddView(UIViewType.Item_select);
		}
		if(GUILayout.Button("Back"))
		{
			PopView();
		}
		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// Updated by the OnSelectedItem listener. The three ability ids get an Upgrade button, and any
	/// other id gets Buy.
	/// </summary>
	string d_itemSelected = "spd";
	void DrawItemSelect()
	{
		GUILayout.BeginVertical();
		GUILayout.Label("Selected: " + d_itemSelected);
		
		if(GUILayout.Button("speed boost lvl " + AccountController.GetInstance().getGlobalAbilityLvl("spd")))
		{
			if(OnSelectedItem != null) OnSelectedItem("spd");
		}
		if(GUILayout.Button("coins score lvl " + AccountController.GetInstance().getGlobalAbilityLvl("cs")))
		{
			if(OnSelectedItem != null) OnSelectedItem("cs");
		}
		if(GUILayout.Button("power up lvl " + AccountController.GetInstance().getGlobalAbilityLvl("pu")))
		{
			if(OnSelectedItem != null) OnSelectedItem("pu");
		}
		
		if(d_itemSelected == "spd" || d_itemSelected == "cs" || d_itemSelected == "pu")
		{
			if(GUILayout.Button("Upgrade"))
			{
				if(OnPurchaseGlobalAbilityUpgrade != null) OnPurchaseGlobalAbilityUpgrade(d_itemSelected);
			}
		}
		else
		{
			if(GUILayout.Button("Buy"))
			{
				if(OnPurchaseItem != null) OnPurchaseItem(d_itemSelected);
			}
		}
		
		if(GUILayout.Button("Start"))
		{
			// Clears the whole stack before starting; the stage is started with a null list.
			PopAllViews();
			if(OnStageStart != null) OnStageStart(null);
		}
		if(GUILayout.Button("Back"))
		{
			PopView();
		}
		GUILayout.EndVertical();
	}
	
	void DrawGame()
	{
		GUILayout.BeginVertical();
		if(GUILayout.Button("Pause"))
		{
			if(OnPause != null) OnPause();
			// Unlike the game_pause button, this adds Pause with closeLastView, so the view below
			// receives OnViewClosed.
			AddView(UIViewType.Pause);
		}
		GUILayout.Label("Score: " + GameController.GetInstance().getOriginalScore());
		GUILayout.Label("Distance: " + StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist));
		GUILayout.Label("Coins: " + StageInfoController.GetInstance().CurrentCoinsPicked);
		GUILayout.EndVertical();
	}
	
	void DrawPause()
	{
		GUILayout.BeginVertical();
		if(GUILayout.Button("Resume"))
		{
			// Pops Pause and reopens the view below it, unlike the game_resume button, which does
			// not reopen it.
			PopView();
			if(OnResume != null) OnResume();
		}
		if(GUILayout.Button("Restart"))
		{
			PopAllViews();
			if(OnStageRestart != null) OnStageRestart();
		}
		if(GUILayout.Button("Quit"))
		{
			if(OnStageEnd != null) OnStageEnd();
		}
		GUILayout.EndVertical();
	}
	
	void DrawResult()
	{
		GUILayout.BeginVertical();
		GUILayout.Label("Result");
		GUILayout.Label("Score: " + GameController.GetInstance().getTotalScore());
		GUILayout.Label("Distance: " + StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist));
		GUILayout.Label("Coins: " + StageInfoController.GetInstance().CurrentCoinsPicked);
		GUILayout.Label("Multiplier: " + GameController.GetInstance().Multiplier);
		if(GUILayout.Button("Restart"))
		{
			// Both buttons empty the stack first, so no view remains over the restarted run or the
			// title.
			PopAllViews();
			if(OnStageRestart != null) OnStageRestart();
		}
		if(GUILayout.Button("Title"))
		{
			PopAllViews();
			if(OnRunReturnTitle != null) OnRunReturnTitle();
		}
		GUILayout.EndVertical();
	}
	
	void DrawResultClear()
	{
		GUILayout.BeginVertical();
		GUILayout.Label("Result Clear");
		if(GUILayout.Button("Next"))
		{
			// The pop is queued before Result is added; once data is loaded the pop finishes at
			// once, so Result lands on the view that was under the clear screen.
			PopView();
			AddView(UIViewType.Result);
		}
		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// Shows the timeout retry dialog.
	/// </summary>
	/// <returns>
	/// The timeout retry dialog.
	/// </returns>
	public IEnumerator ShowTimeoutRetryDialog()
	{
		// Retry is the positive answer and Quit the negative one; the choice is left in
		// confirmResponse.
		yield return StartCoroutine(ShowConfirmDialog(Localization.instance.Get("timeout"), Localization.instance.Get("Retry"), Localization.instance.Get("Quit"), Localization.instance.Get("Connection Error").ToUpper()));
	}
	
	public IEnumerator ShowFailedRetryDialog(string status, string message) {
		// Status and message are joined with a single space to form the body text.
		yield return StartCoroutine(ShowConfirmDialog(status + " " + message, Localization.instance.Get("Retry"), Localization.instance.Get("Quit"), Localization.instance.Get("Connection Error").ToUpper()));
	}
	
	/// <summary>
	/// Shows the unreg dialog.
	/// </summary>
	/// <returns>
	/// The unreg dialog.
	/// </returns>
	public IEnumerator ShowUnregDialog()
	{
		yield return StartCoroutine(ShowConfirmDialog(Localization.instance.Get("deregister_confirm"), Localization.instance.Get("OK"), Localization.instance.Get("Cancel"), Localization.instance.Get("Unregister").ToUpper()));
	}
	
	/// <summary>
	/// Shows the logout dialog.
	/// </summary>
	/// <returns>
	/// The logout dialog.
	/// </returns>
	public IEnumerator ShowLogoutDialog()
	{
		yield return StartCoroutine(ShowConfirmDialog(Localization.instance.Get("logout_confirm"), Localization.instance.Get("OK"), Localization.instance.Get("Cancel"), Localization.instance.Get("Log Out").ToUpper()));
	}

	public IEnumerator ShowResurrectDialog(string msg, delegateConfirmPositiveCondition condition)
	{
		PriceSingle price = PriceController.Res();
		
		// The positive button shows the gem price. closeLastView is true, so the view below is
		// closed while the dialog shows and reopened by PopView once it is answered. The condition
		// can keep the dialog open when it returns false.
		yield return StartCoroutine(ShowConfirmDialog(msg, price.gems.ToString(), Localization.instance.Get("Cancel").ToUpper(), Localization.instance.Get("Resurrect?").ToUpper(), UIViewType.Resurrect, condition, true));
	}
	
	public IEnumerator ShowWingDialog(delegateConfirmPositiveCondition condition)
	{
		PriceSingle price = PriceController.Wing();
		
		// Same flow as the resurrect dialog, using the Wing view and the wing price.
		yield return StartCoroutine(ShowConfirmDialog(Strings.ConsumableDesc("wing"), price.gems.ToString(), Localization.instance.Get("Cancel").ToUpper(), Localization.instance.Get("Buy Wings?").ToUpper(), UIViewType.Wing, condition, true));
	}
	
	public IEnumerator ShowInviteConfirmDialog()
	{
		// Uses the default Confirm view with an empty title.
		yield return StartCoroutine(ShowConfirmDialog(Localization.instance.Get("invite_confirm"), Localization.instance.Get("OK").ToUpper(), Localization.instance.Get("Cancel").ToUpper()));
	}
	
	public IEnumerator ShowSendHeartDialog()
	{
		yield return StartCoroutine(ShowConfirmDialog(Localization.instance.Get("send_heart_confirm"), Localization.instance.Get("OK").ToUpper(), Localization.instance.Get("Cancel").ToUpper()));
	}
	
	public IEnumerator ShowRequestHeartDialog()
	{
		yield return StartCoroutine(ShowConfirmDialog(Localization.instance.Get("request_heart_confirm"), Localization.instance.Get("OK").ToUpper(), Localization.instance.Get("Cancel").ToUpper()));
	}
	
	public IEnumerator ShowBragDialog()
	{
		yield return StartCoroutine(ShowConfirmDialog(Localization.instance.Get("brag_confirm"), Localization.instance.Get("OK").ToUpper(), Localization.instance.Get("Cancel").ToUpper()));
	}
	
	/// <summary>
	/// Four status codes each select their own localized message key. Any other status shows the
	/// raw status and message under a connection-error title.
	/// </summary>
	public void ShowErrorPopup(string status, string message) {
		if(status == "-32")
			ShowPopUp(Localization.instance.Get("invite_count_exceed"));
		else if(status == "-31")
			ShowPopUp(Localization.instance.Get("invite_already_sent"));
		else if(status == "-17")
			ShowPopUp(Localization.instance.Get("invite_blocked"));
		else if(status == "-16")
			ShowPopUp(Localization.instance.Get("message_blocked"));
		else
			ShowPopUp(status + " " + message, "Connection Error".ToUpper());
	}
	
	public IEnumerator ShowErrorReloadTitleDialog(string status, string message) {
		// closeable defaults to true, so the dialog is removed after Reload is pressed.
		yield return StartCoroutine(ShowDialog(status + " " + message, "Reload", "Connection Error".ToUpper()));
	}
	
	/// <summary>
	/// Ends a pending confirm from code with the given answer, without checking
	/// confirmPositiveCondition.
	/// </summary>
	public void CloseConfirmDialog(bool val)
	{
		pendingConfirm = false;
		confirmResponse = val;
	}
	
	bool isLoading = false;
	/// <summary>
	/// Force-adds the Loading view and yields until finishedLoading clears the flag; the Loading
	/// view is not removed here.
	/// </summary>
	public IEnumerator ShowLoading()
	{
		isLoading = true;
		AddView (UIViewType.Loading, false, true);
		while(isLoading)
			yield return null;
	}
	
	public void finishedLoading()
	{
		isLoading = false;
	}
	
	//-----------------For shop only-----------------------------
	public IEnumerator ShowNotEnoughCoinsDialogAndGoToStore()
	{
		// OK removes the dialog before the store is added. AddView then closes whatever view is on
		// top.
		yield return StartCoroutine(ShowDialog(Localization.instance.Get("Not Enough Coins"), Localization.instance.Get("OK"), string.Empty));
		AddView(UIViewType.Coin);
	}
	
	public IEnumerator ShowNotEnoughGemsDialogAndGoToStore()
	{
		yield return StartCoroutine(ShowDialog(Localization.instance.Get("Not Enough Gems"), Localization.instance.Get("OK"), string.Empty));
		AddView(UIViewType.Gem);
	}
	
	public IEnumerator ShowNotEnoughHeartsDialogAndGoToStore()
	{
		yield return StartCoroutine(ShowDialog(Localization.instance.Get("Not Enough Hearts"), Localization.instance.Get("OK"), string.Empty));
		AddView(UIViewType.Energy);
	}
	
	public void ShowNotEnoughCoinsPopup()
	{
		// Each wrapper starts the dialog coroutine on this object, so callers do not need to yield
		// on it.
		StartCoroutine(ShowNotEnoughCoinsDialogAndGoToStore());
	}
	
	public void ShowNotEnoughGemsPopup()
	{
		StartCoroutine(ShowNotEnoughGemsDialogAndGoToStore());
	}
	
	public void ShowNotEnoughHeartsPopup()
	{
		StartCoroutine(ShowNotEnoughHeartsDialogAndGoToStore());
	}
	
	public void ShowTimeoutPopup()
	{
		ShowPopUp("The action has timed out.", "Connection Error".ToUpper());
	}
	
	public void ShowDailyRewardPopup(string msg)
	{
		// Goes through the shared popup queue, so the reward text waits if another popup is
		// showing.
		GetInstance().ShowPopUp(msg, Localization.instance.Get("Daily Reward Bonus").ToUpper());
	}
	
	public void ShowSetMessageReceivePopup()
	{
		GetInstance().ShowPopUp(Localization.instance.Get("message_receive_popup"));
	}
	
	/// <summary>
	/// ContextMenu adds this entry to the component's menu in the Unity inspector, for testing
	/// popups by hand.
	/// </summary>
	[ContextMenu("Test Popup")]
	public void TestPopup()
	{
		ShowPopUp("test", "test");
	}
	
	[ContextMenu("Test Dialog")]
	public void TestDialog()
	{
		// Opens a closeable dialog with the same placeholder text in every field.
		StartCoroutine(ShowDialog("test", "test", "test"));
	}
	
	[ContextMenu("Test Confirm Dialog")]
	public void TestConfirmDialog()
	{
		StartCoroutine(ShowConfirmDialog("test", "test", "test", "test"));
	}
}

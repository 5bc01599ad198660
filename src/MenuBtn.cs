/*
 * Turns a click, or a press of Escape or Menu, into the static OnMenuBtn event carrying the button
 * type and an optional parameter. Awake walks up the parents to the nearest UIViewComponent and
 * copies its view list. Unless clickThrough is set, a click is then ignored when the top view is
 * not in that list; when there is no top view, the current view is checked instead. The parameter
 * can be parsed from inspector text into a bool, float, int or string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MenuBtn : MonoBehaviour {
	public	static	Action<MenuBtnType, object>	OnMenuBtn;

	public	MenuBtnType	type;
	public	bool	clickThrough = false;
    public  string AudioClipName="btn_generic";

	[HideInInspector]
	public	object	parameter	= null;
	public	bool	hasParameterFromInspector = false;
	public	string	parameterFromInspector	= null;
	public	MenuBtnPrmType	parameterFromInspectorType;
	
	/// <summary>
	/// Stays null when no ancestor has a UIViewComponent, and then the view check is skipped.
	/// </summary>
	private	List<UIViewType>	belongsView = null;
	
	public	bool	isBackBtn	= false;
	public	bool	isMenuBtn	= false;
	
	void Awake()
	{
		Transform pTrans = transform.parent;
		UIViewComponent belongs = null;
		while( pTrans != null )
		{
			if( (belongs = pTrans.gameObject.GetComponent<UIViewComponent>()) != null )
			{
				belongsView = belongs.belongsView;
				break;
			}
			pTrans = pTrans.parent;
		}
		getParameterFromInspector();
	}

	[ContextMenu("refresh parameter from inspector")]
	void getParameterFromInspector()
	{
		if( hasParameterFromInspector == true )
		{
			switch( parameterFromInspectorType )
			{
			case MenuBtnPrmType._bool:
				// Each parse throws on malformed text; float uses the invariant culture so that
				// "0.5" parses in any locale, while int uses the current culture.
				parameter = bool.Parse(parameterFromInspector);
				break;
			case MenuBtnPrmType._float:
				parameter = float.Parse(parameterFromInspector, System.Globalization.CultureInfo.InvariantCulture);
				break;
			case MenuBtnPrmType._int:
				parameter = int.Parse(parameterFromInspector);
				break;
			case MenuBtnPrmType._string:
				parameter = parameterFromInspector;
				break;
			}
		}
	}
	
	void OnClick()
	{
		if( enabled == false ) return;
		// clickThrough lets the button fire even when its view is covered by another view.
		if( clickThrough == false && belongsView != null )
		{
			if( MenuController.GetInstance().GetTopView() != UIViewType.None )
			{
				if( !belongsView.Contains(MenuController.GetInstance().GetTopView()) )
					return;
			}
			else
			{
				if( !belongsView.Contains(MenuController.GetInstance().currentView) )
					return;
			}
		}
        if (!string.IsNullOrEmpty(AudioClipName)) {
            AudioController.GetInstance().PlaySE(AudioClipName);
        }
        sendEvent(type, parameter);
	}

	void Update()
	{
		// A key press runs the same view check and then calls OnClick.
		if( (isBackBtn && Input.GetKeyDown(KeyCode.Escape)) || (isMenuBtn && Input.GetKeyDown(KeyCode.Menu)) )
		{
			if( belongsView != null )
			{
				if( MenuController.GetInstance().GetTopView() != UIViewType.None )
				{
					if( !belongsView.Contains(MenuController.GetInstance().GetTopView()) )
						return;
				}
				else
				{
					if( !belongsView.Contains(MenuController.GetInstance().currentView) )
						return;
				}
			}
			OnClick();
		}
	}

	/// <summary>
	/// Static, so code without a button can raise the same event; with no subscribers it does
	/// nothing.
	/// </summary>
	public static void sendEvent( MenuBtnType type, object parameter )
	{
		if( OnMenuBtn != null )
		{
			OnMenuBtn(type,parameter);
		}
	}
}

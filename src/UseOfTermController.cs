/*
 * Shows a sequence of terms pages, each with info and request text, behind a scale tween. A page
 * closes only when Confirm is clicked while the request toggle is ticked. That reverses the tween,
 * and tweenFinish must then run when the tween ends: it hides the root and reopens on the next
 * page, or raises OnCompleted after the last one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class UseOfTermClass
{
	public string info;
	public string request;
}

public class UseOfTermController : MonoBehaviour
{
	public Action OnCompleted;
	public UILabel uiLabel_useOfTermInfo;
	public UILabel uiLabel_Request;
	public TweenScale ts_bg;
	public GameObject go_root;
	public UIToggle uitoggle_request;
	private bool _isTweeningOff = false;
	private bool _inUseOfTermPage = false;

	private int _currentPage = 0;
	public List<UseOfTermClass> list_useOfTermClass = new List<UseOfTermClass> ();

	public void activePage (bool b)
	{
		_inUseOfTermPage = b;
		if (b) {
			// Clearing the toggle makes each page need a fresh tick before Confirm closes it.
			uitoggle_request.value = false;
			enablePage (true);
			animatePage (true);
			showPage ();
		} else {
			animatePage (false);
		}
	}

	void enablePage (bool b)
	{
		go_root.SetActive (b);
	}

	void animatePage (bool b)
	{
		if (b) {
			ts_bg.PlayForward ();
			_isTweeningOff = false;
		} else {
			ts_bg.PlayReverse ();
			_isTweeningOff = true;
		}
	}

	void showPage ()
	{
		// If the index is past the list, the labels keep their previous text.
		if (list_useOfTermClass.Count > _currentPage) {
			updateLabel (list_useOfTermClass [_currentPage]);
		}
	}

	void updateLabel (UseOfTermClass term)
	{
		uiLabel_Request.text = term.request;
		uiLabel_useOfTermInfo.text = term.info;
	}

	public void tweenFinish ()
	{
		// Only a reverse tween sets this flag, so the finish of an opening tween does nothing
		// here.
		if (_isTweeningOff) {
			_isTweeningOff = false;
			enablePage (false);
			checkingNextPage ();
		}
	}

	public void clicked (UseOfTermBtnType type)
	{
		switch (type) {
		case UseOfTermBtnType.Confirm:
			if (uitoggle_request.value) {
				confirmedPage ();
			}
			break;
		}
	}

	public void toggleUsage (List<EventDelegate> list_d)
	{
	}

	void confirmedPage ()
	{
		activePage (false);
	}

	void checkingNextPage ()
	{
		// With 3 pages, closing page index 2 fails 3 > 3, so OnCompleted runs and _currentPage
		// stays at 2.
		if (list_useOfTermClass.Count > _currentPage + 1) {
			_currentPage++;
			activePage (true);
		} else {
			if (OnCompleted != null) {

				OnCompleted ();
			}
		}
	}

	public bool inUseOfTerm ()
	{
		return _inUseOfTermPage;
	}
}

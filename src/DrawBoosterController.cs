/*
 * Runs a paid random draw that yields one item id, and keeps a per-session draw count that sets
 * the price of the next draw. StartDraw checks and reloads account data, charges a coin or heart
 * price, and saves the account. It then bumps the count, raises OnStartedDrawing and calls
 * FinishedDraw. FinishedDraw picks an item into the current list and raises OnFinishedDrawing, and
 * a menu button can also call it. The count and the list go back to empty on Awake and whenever
 * the game controller broadcasts a utility reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DrawBoosterController : MonoBehaviour
{
	/// <summary>
	/// Both hooks receive the count after it has been incremented, so the first draw reports 1;
	/// being static, they outlive any one controller.
	/// </summary>
	public static Action<int> OnStartedDrawing;
	public static Action<int> OnFinishedDrawing;
	
	private int _draws;
	/// <summary>
	/// Item ids of the current draw: StartDraw empties the list, and each FinishedDraw call appends
	/// one id.
	/// </summary>
	private List<string> _currentRBs = new List<string> ();

	/// <summary>
	/// Set by the most recently awoken controller; GetInstance returns null before any Awake.
	/// </summary>
	private static DrawBoosterController _instance;
	
	public int CurrentHeartCost { get; private set; }

	public static DrawBoosterController GetInstance()
	{
		return _instance;
	}
	
	void ev_resetUtils ()
	{
		reset ();
	}
	
	void ev_menuBtn (MenuBtnType type, object par)
	{
		if (type == MenuBtnType.stop_draw_booster_spinner) {
			// Picks outside StartDraw and does not clear the list first, so the list can then hold
			// more than one id.
			FinishedDraw ();
		}
	}
	
	void Awake ()
	{
		_instance = this;
		reset ();
		// These subscriptions are removed in OnDestroy; otherwise the static events would keep
		// calling into a destroyed object.
		GameController.OnResetUtils += ev_resetUtils;
		MenuBtn.OnMenuBtn += ev_menuBtn;
	}

	void OnDestroy ()
	{
		// Clears static subscribers so that old listeners are not called through a later
		// controller.
		OnFinishedDrawing = null;
		GameController.OnResetUtils -= ev_resetUtils;
		MenuBtn.OnMenuBtn -= ev_menuBtn;
	}

	
	void reset ()
	{
		_draws = 0;
		_currentRBs.Clear ();
		CurrentHeartCost = 0;
	}

	/// <summary>
	/// Returns the live list, not a copy, so callers see it change on the next draw or reset.
	/// </summary>
	public List<string> getCurrentBoosters ()
	{
		return _currentRBs;
	}
	
	private enum DrawPriceType
	{
		Coins,
		Heart
	}

	public IEnumerator StartDraw (int type)
	{
		// Stops without charging if account data was never loaded; otherwise the data is reloaded
		// before the price check.
		if (!AccountController.GetInstance ().DataLoaded) {
			yield break;
		}
		yield return StartCoroutine (AccountController.GetInstance ().loadData ());

		
		if (type == 0) {
			PriceSingle price = PriceController.CDraw (_draws);
			if (!PriceController.Instance.Buyable (price, true)) {
				yield break;
			}
			yield return StartCoroutine (PriceController.Instance.Buy (price, false, null, false));
			yield return StartCoroutine (AccountController.GetInstance ().saveData (0));
		} else if (type == 1) {
			PriceSingle price = PriceController.CDrawWithHeart (_draws);
			if (!PriceController.Instance.Buyable (price, true)) {
				yield break;
			}
			
			bool succeed = true;
			// The error callback clears succeed, so after the popup the draw is abandoned and the
			// count and list stay untouched.
			yield return StartCoroutine (PriceController.Instance.Buy (price, false, (status, message) => {
				succeed = false;
				//Handle Error Case
				MenuController.GetInstance ().ShowErrorPopup (status, message);
			}, false));

			if (!succeed) {
				yield break;
			}
			
			yield return StartCoroutine (AccountController.GetInstance ().saveData (0));

		}
		// Incrementing after payment makes getCurrentDrawPrice quote the following draw. A type
		// other than 0 or 1 reaches this point without any charge.
		_draws++;
		_currentRBs.Clear ();
		if (OnStartedDrawing != null) {
			OnStartedDrawing (_draws);
		}

		FinishedDraw ();
	}

	public void FinishedDraw ()
	{
		drawItem ();
		if (OnFinishedDrawing != null) {
			OnFinishedDrawing (_draws);
		}
	}

	void drawItem ()
	{

		string selectedItem = string.Empty;
		// The cumulative thresholds give d_06 16%, d_07 8%, d_08 12%, d_09, d_10 and d_11 8% each,
		// d_12 15%, d_13 10% and d_14 15%. For example, r = 0.40 fails < 0.36 and passes < 0.44,
		// giving d_09.
		float r = UnityEngine.Random.Range (0.0f, 1.0f);
		if (r < 0.16f) {
			selectedItem = "d_06";
		} else if (r < 0.24f) {
			selectedItem = "d_07";
		} else if (r < 0.36f) {
			selectedItem = "d_08";
		} else if (r < 0.44f) {
			selectedItem = "d_09";
		} else if (r < 0.52f) {
			selectedItem = "d_10";
		} else if (r < 0.6f) {
			selectedItem = "d_11";
		} else if (r < 0.75f) {
			selectedItem = "d_12";
		} else if (r < 0.85f) {
			selectedItem = "d_13";
		} else {
			selectedItem = "d_14";
		}

		_currentRBs.Add (selectedItem);
	}

	void _drawItem2 ()
	{
		string selectedItem = string.Empty;
		// Two independent rolls are used. rType picks one of five 20% bands for the prefix, and
		// rElement gives suffix 01 85% of the time and 02 otherwise; for example, rType 0.5 and
		// rElement 0.9 give d_03_02.
		float rType = UnityEngine.Random.Range (0.0f, 1.0f);
		float rElement = UnityEngine.Random.Range (0.0f, 1.0f);
		if (rType < 0.2f) {
			selectedItem = "d_01_";
			if (rElement < 0.85f) {
				selectedItem += "01";
			} else {
				selectedItem += "02";
			}
		} else if (rType < 0.4f) {
			selectedItem = "d_02_";
			if (rElement < 0.85f) {
				selectedItem += "01";
			} else {
				selectedItem += "02";
			}
		} else if (rType < 0.6f) {
			selectedItem = "d_03_";
			if (rElement < 0.85f) {
				selectedItem += "01";
			} else {
				selectedItem += "02";
			}
		} else if (rType < 0.8f) {
			selectedItem = "d_04_";
			if (rElement < 0.85f) {
				selectedItem += "01";
			} else {
				selectedItem += "02";
			}
		} else {
			selectedItem = "d_05_";
			if (rElement < 0.85f) {
				selectedItem += "01";
			} else {
				selectedItem += "02";
			}
		}
		
		_currentRBs.Add (selectedItem);
	}

	void _drawItem ()
	{
		string selectedItem = string.Empty;
		// rType picks one of three prefixes at about a third each. For the first two prefixes,
		// rElement gives 01, 02, 03 or 04 at 40%, 30%, 20% and 10%; for example, rElement 0.75
		// gives 03.
		float rType = UnityEngine.Random.Range (0.0f, 1.0f);
		float rElement = UnityEngine.Random.Range (0.0f, 1.0f);
		if (rType < 0.33f) {
			selectedItem = "rb_01_";
			if (rElement < 0.4f) {
				selectedItem += "01";
			} else if (rElement < 0.7f) {
				selectedItem += "02";
			} else if (rElement < 0.9f) {
				selectedItem += "03";
			} else {
				selectedItem += "04";
			}
		} else if (rType < 0.66f) {
			selectedItem = "rb_03_";
			if (rElement < 0.4f) {
				selectedItem += "01";
			} else if (rElement < 0.7f) {
				selectedItem += "02";
			} else if (rElement < 0.9f) {
				selectedItem += "03";
			} else {
				selectedItem += "04";
			}
		} else {
			selectedItem = "rb_05_";
			if (rElement < 1.0f) {
				selectedItem += "01";
			} else if (rElement < 0.7f) {
				selectedItem += "02";
			} else if (rElement < 0.9f) {
				selectedItem += "03";
			} else {
				selectedItem += "04";
			}
		}
		
		_currentRBs.Add (selectedItem);
	}
	
	/// <summary>
	/// Quotes from the current count, so after a completed StartDraw this is the price of the next
	/// draw.
	/// </summary>
	public PriceSingle getCurrentDrawPrice (bool heart)
	{
		
		if (!heart) {
			return PriceController.CDraw (_draws);
		} else {
			return PriceController.CDrawWithHeart (_draws);
		}
	}
}

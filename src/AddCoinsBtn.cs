/*
 * A button whose click plays a sound and runs a coroutine. The coroutine reloads account data,
 * adds the configured coins to gold, raises OnCoinAdded with that amount, then saves.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AddCoinsBtn : MonoBehaviour {
	public static Action<int> OnCoinAdded;
	
	public int coins;
	
	void OnClick() {
		StartCoroutine(AddCoins());
		
		AudioController.GetInstance().PlaySE("generic");
	}
	
	IEnumerator AddCoins() {
		// Stops unless account data has loaded once; the reload is awaited so the gold change
		// lands on loaded data before saving.
		if (!AccountController.GetInstance().DataLoaded) {
			yield break;
		}
		
		yield return StartCoroutine(AccountController.GetInstance().loadData());
		
		AccountController.GetInstance().Data.gold += coins;
		if (OnCoinAdded != null) 
			OnCoinAdded(coins);
		
		yield return StartCoroutine(AccountController.GetInstance().saveData());
	}
	
	
}

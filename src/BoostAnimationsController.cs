/*
 * Runs this object's animation only while the game is playing.
 */
using UnityEngine;

public class BoostAnimationsController : MonoBehaviour 
{
	void Update () 
	{
		animation.enabled = GameController.GetCurrentGameState()==GameController.gameState.playing;
	}
}

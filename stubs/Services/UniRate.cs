// Plain stand-in for the UniRate rating prompt asset: opens nothing, only logs. Not part of the game.
using UnityEngine;

public class UniRate {
	public static readonly UniRate Instance = new UniRate();

	public void RateIfNetworkAvailable() {
		Debug.Log("UniRate stand-in: the store page would open now to rate the game.");
	}
}

// Plain stand-in for the UniRate rating prompt asset: opens nothing, only logs. Not part of the game.
using UnityEngine;

public class UniRate {
	private static readonly UniRate _instance = new UniRate();
	public static UniRate Instance { get { return _instance; } }

	public void RateIfNetworkAvailable() {
		Debug.Log("UniRate stand-in: the store page would open now to rate the game.");
	}
}

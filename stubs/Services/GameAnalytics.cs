// Plain stand-in for the GameAnalytics SDK (GA): events are only logged, nothing is sent. Not part of the game.
using UnityEngine;

public static class GA {
	/// <summary>The GA controller object in the scene (null when there is none); the game uses both names.</summary>
	public static GA_Controller GA_controller { get; internal set; }
	public static GA_Controller _GA_controller { get { return GA_controller; } }

	public static readonly GA_API API = new GA_API();
}

/// <summary>The scene object that makes GA.GA_controller set while it exists.</summary>
public class GA_Controller : MonoBehaviour {
	void Awake() { GA.GA_controller = this; }
	void OnDestroy() { if (ReferenceEquals(GA.GA_controller, this)) GA.GA_controller = null; }
}

public class GA_API {
	public readonly GA_Business Business = new GA_Business();
	public readonly GA_Design Design = new GA_Design();
}

public class GA_Business {
	public void NewEvent(string eventName, string currency, int amount) {
		Debug.Log("GA business event " + eventName + ": " + amount + " " + currency);
	}
}

public class GA_Design {
	public void NewEvent(string eventName) {
		Debug.Log("GA design event " + eventName);
	}

	public void NewEvent(string eventName, float eventValue) {
		Debug.Log("GA design event " + eventName + ": " + eventValue);
	}
}

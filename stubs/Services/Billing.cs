// Plain stand-in for the Android/iOS billing plugin (UnionAssets.FLE events, AndroidInAppPurchaseManager,
// IOSInAppPurchaseManager): the store sets up, lists products as not owned and answers every purchase as not paid;
// answers come on the next engine frame. Only a test's own call marks a product owned. Not part of the game.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

namespace UnionAssets.FLE {
	public class CEvent {
		public object data { get; private set; }
		public CEvent(object data) { this.data = data; }
	}

	public class EventDispatcherBase {
		private readonly Dictionary<string, List<Action<CEvent>>> _listeners = new Dictionary<string, List<Action<CEvent>>>();

		public void addEventListener(string eventName, Action<CEvent> listener) {
			List<Action<CEvent>> list;
			if (!_listeners.TryGetValue(eventName, out list)) _listeners[eventName] = list = new List<Action<CEvent>>();
			list.Add(listener);
		}

		public void removeEventListener(string eventName, Action<CEvent> listener) {
			List<Action<CEvent>> list;
			if (_listeners.TryGetValue(eventName, out list)) list.Remove(listener);
		}

		/// <summary>Calls the listeners registered at this moment (a listener may remove itself).</summary>
		protected void dispatch(string eventName, object data) {
			List<Action<CEvent>> list;
			if (!_listeners.TryGetValue(eventName, out list)) return;
			CEvent e = new CEvent(data);
			foreach (Action<CEvent> listener in list.ToArray()) listener(e);
		}
	}
}

public class BillingResult {
	public int response { get; private set; }
	public string message { get; private set; }
	public bool isSuccess { get { return response == 0; } }
	public BillingResult(int response, string message) { this.response = response; this.message = message; }
}

public class AndroidInventory {
	private readonly HashSet<string> _purchased = new HashSet<string>();

	public bool IsProductPurchased(string sku) { return _purchased.Contains(sku); }

	/// <summary>TEST-ONLY: marks a product owned. The game and the host never call it; the store itself never sells.</summary>
	public void AddPurchasedForTest(string sku) { _purchased.Add(sku); }
}

/// <summary>
/// The store. Its state (listeners, inventory, pending answers) lives as long as its engine object: once that
/// object is gone (e.g. after Engine.Reset) `instance` gives a fresh store.
/// </summary>
public class AndroidInAppPurchaseManager : EventDispatcherBase {
	private static AndroidInAppPurchaseManager _instance;
	public static AndroidInAppPurchaseManager instance {
		get {
			if (_instance == null || _instance._answers == null) _instance = new AndroidInAppPurchaseManager();
			return _instance;
		}
	}

	public AndroidInventory inventory { get; private set; }
	private readonly BillingAnswers _answers;

	private AndroidInAppPurchaseManager() {
		inventory = new AndroidInventory();
		GameObject go = new GameObject("AndroidInAppPurchaseManager (stand-in)");
		UnityEngine.Object.DontDestroyOnLoad(go);
		_answers = go.AddComponent<BillingAnswers>();
	}

	public void loadStore(string base64EncodedPublicKey) {
		_answers.Later(() => dispatch("on_billing_setup_finished", new BillingResult(0, "Billing set up (stand-in store)")));
	}

	public void retrieveProducDetails() {
		_answers.Later(() => dispatch("on_retrieve_produc_finished", new BillingResult(0, "Product details retrieved (stand-in store)")));
	}

	public void purchase(string sku) {
		Debug.Log("Billing stand-in: purchase of " + sku + " requested; no payment is taken.");
		_answers.Later(() => dispatch("on_product_purchased",
			new BillingResult(1, "User cancelled: the stand-in store takes no payment (" + sku + ")")));
	}
}

/// <summary>Delivers the store's queued answers in the first Update after the frame they were queued in.</summary>
internal class BillingAnswers : MonoBehaviour {
	private readonly Queue<KeyValuePair<int, Action>> _pending = new Queue<KeyValuePair<int, Action>>();

	internal void Later(Action answer) { _pending.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, answer)); }

	void Update() {
		while (_pending.Count > 0 && _pending.Peek().Key < Time.frameCount) _pending.Dequeue().Value();
	}
}

public enum InAppPurchaseState { Purchased, Restored }

public class IOSStoreKitResponse {
	public InAppPurchaseState state;
}

public class IOSInAppPurchaseManager {
	public static readonly IOSInAppPurchaseManager instance = new IOSInAppPurchaseManager();

	public void restorePurchases() {
		Debug.Log("Billing stand-in: restore purchases requested; nothing to restore.");
	}
}

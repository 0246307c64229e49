/*
 * Gives any GameObject a damage signal. AddDamageListener attaches this component only if it is
 * missing and subscribes the callback. ProcessDamage then dispatches the owning object with the
 * event to every subscriber.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using steal.game;
using System;

namespace steal {
	public class GameEventListener: MonoBehaviour {
		public Signal<GameObject, DamageEvent> tookDamage = new Signal<GameObject, DamageEvent>();

		void Start () {
		
		}

		public static void AddDamageListener(GameObject target, System.Action<GameObject, DamageEvent> callback) {
			GameEventListener listener = target.GetComponent<GameEventListener>();
			if (listener == null) {
				listener = target.AddComponent<GameEventListener>();
			}
			listener.tookDamage.AddListener(callback);
		}

		public void ProcessDamage(DamageEvent evt) {
			tookDamage.Dispatch(this.gameObject,evt);
		}

	}
}

/*
 * Lets any GameObject's trigger entries be observed. AddTriggerEnterListener attaches this proxy
 * only if it is missing and subscribes the callback. Each OnTriggerEnter dispatches the owning
 * object and the entering collider.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace steal {
	public class CollisionEventProxy: MonoBehaviour {
		public Signal<GameObject, Collider> triggerEnter = new Signal<GameObject, Collider>();

		void Start () {
		
		}

		public static void AddTriggerEnterListener(GameObject target, System.Action<GameObject, Collider> callback) {
			CollisionEventProxy proxy = target.GetComponent<CollisionEventProxy>();
			if (proxy == null) {
				proxy = target.AddComponent<CollisionEventProxy>();
			}
			proxy.triggerEnter.AddListener(callback);	
		}

		void OnTriggerEnter(Collider o) {
			triggerEnter.Dispatch(this.gameObject,o);
		}

	}
}

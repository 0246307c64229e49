/*
 * Damages whatever enters or stays in this trigger by passing a DamageEvent to the object's
 * GameEventListener, if it has one.
 */
using UnityEngine;

namespace steal.weapon
{
	public class DamageOverTime : strange.extensions.mediation.impl.EventView
	{
		public steal.game.DamageType damageType;
		public float damagePerSecond;
		
		public DamageOverTime() {}
		
		private void Awake()
		{
			if(collider == null || !collider.isTrigger)
			{
			    Debug.LogError(gameObject.name + " DamageOverTime, collider should be trigger");
			}
		}
		
		private void OnTriggerEnter(Collider col)
		{
			ApplyDamage(col.gameObject);
		}
		
		private void OnTriggerStay(Collider col)
		{
			ApplyDamage(col.gameObject);
		}
		
		private void ApplyDamage(GameObject go)
		{
			GameEventListener listener = go.GetComponent<GameEventListener>();
			
			if(listener != null)
			{
				// Scaling by Time.deltaTime spreads damagePerSecond over time: 10 per second with
				// a 0.02 s step gives 0.2 per call.
				listener.ProcessDamage(new steal.game.DamageEvent(damageType, damagePerSecond * Time.deltaTime, 0, Vector3.zero));
			}
		}
	}
}

using UnityEngine;

namespace steal.game
{
	public enum DamageType
	{
		Explosion
	}

	/// <summary>
	/// Damage handed to a GameEventListener; a class, so a gadget can change the amount before the
	/// receiver reads it.
	/// </summary>
	public class DamageEvent
	{
		public DamageType type;
		public float amount;
		public float damageRadius;
		public Vector3 point;

		public DamageEvent()
		{
		}

		public DamageEvent(DamageType type, float amount, float damageRadius, Vector3 point)
		{
			this.type = type;
			this.amount = amount;
			this.damageRadius = damageRadius;
			this.point = point;
		}
	}
}

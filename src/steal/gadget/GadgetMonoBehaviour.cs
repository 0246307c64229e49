using UnityEngine;
using steal.game;

namespace steal.gadget
{
	/// <summary>
	/// A picked-up gadget: from Activate until its duration has run out it scales the damage its
	/// holder takes by damageScale (0.5 halves it).
	/// </summary>
	public class GadgetMonoBehaviour : MonoBehaviour
	{
		public string gadgetName;
		public float duration = 10f;
		public float damageScale = 0.5f;

		public bool isStarted { get; private set; }
		public bool isFinished { get; private set; }

		private float _elapsed;

		public void Activate()
		{
			_elapsed = 0;
			isStarted = true;
			isFinished = false;
		}

		public void UpdateGadget(float dt)
		{
			_elapsed += dt;
			if(_elapsed >= duration)
			{
				isStarted = false;
				isFinished = true;
			}
		}

		public void ModifyDamageEvent(DamageEvent evt)
		{
			if(isStarted)
			{
				evt.amount *= damageScale;
			}
		}
	}
}

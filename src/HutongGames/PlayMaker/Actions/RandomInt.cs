/*
 * Stores a random integer between min and max in a PlayMaker variable when the state is entered,
 * then finishes at once; max is included only on request.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Math)]
	[Tooltip("Sets an Integer Variable to a random value between Min/Max.")]
	public class RandomInt : FsmStateAction
	{
		[RequiredField]
		public FsmInt min;
		
		[RequiredField]
		public FsmInt max;

		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmInt storeResult;

		[Tooltip("Should the Max value be included in the possible results?")]
		public bool inclusiveMax;


		public override void Reset()
		{
			min = 0;
			max = 100;
			storeResult = null;
			inclusiveMax = false;
		}

		public override void OnEnter()
		{			
			// The integer Range excludes its max, so adding 1 includes it: with min 0 and max 100,
			// inclusive gives 0 to 100 and exclusive gives 0 to 99.
			storeResult.Value = (inclusiveMax) ? UnityEngine.Random.Range(min.Value,max.Value+1) : UnityEngine.Random.Range(min.Value,max.Value);
			Finish();
		}
	}
}

/*
 * Stores a random float between min and max in a PlayMaker variable when the state is entered,
 * then finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Math)]
	[Tooltip("Sets a Float Variable to a random value between Min/Max.")]
	public class RandomFloat : FsmStateAction
	{
		[RequiredField]
		public FsmFloat min;
		
		[RequiredField]
		public FsmFloat max;

		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmFloat storeResult;

		public override void Reset()
		{
			min = 0f;
			max = 1f;
			storeResult = null;
		}

		public override void OnEnter()
		{			
			// Unity's float Range can return either bound; with min equal to max it always returns
			// that value.
			storeResult.Value = UnityEngine.Random.Range(min.Value,max.Value);
			Finish();
		}
	}
}

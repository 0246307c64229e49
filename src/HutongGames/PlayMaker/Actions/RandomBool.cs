/*
 * Sets a PlayMaker bool variable to true or false with even odds each time the state is entered,
 * then finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Math)]
	[Tooltip("Sets a Bool Variable to True or False randomly.")]
	public class RandomBool : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		public FsmBool storeResult;

		public override void Reset()
		{
			storeResult = null;
		}

		public override void OnEnter()
		{			
			// The integer Range excludes its max, so it yields 0 to 99; exactly 50 of those 100
			// values are below 50.
			storeResult.Value = UnityEngine.Random.Range(0,100)<50;
			Finish();
		}		
	}
}

/*
 * When its event fires, tells the injected level controller to start the level, then logs.
 */
using UnityEngine;
using strange.extensions.command.impl;

namespace steal.game.commands
{
	public class StartLevelCommand : EventCommand
	{
		[Inject]
		public LevelController levelCtrl { get; set; }
		
		public override void Execute()
		{
			levelCtrl.StartLevel();
			Debug.Log("StartLevelCommand executed");
		}
	}
}

/*
 * Ends the level when an object tagged Player enters this trigger, calling
 * LevelController.ExitLevel by method name 0.1 seconds later in scaled time.
 */
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.mediation.impl;
using UnityEngine;
using strange.extensions.injector.api;

namespace steal.game
{
	public class LevelExit : EventView
	{
		[Inject]
		public LevelController levelCtrl { get; set; }
	
		void Start() 
		{
			base.Start();
		}
		
		void OnTriggerEnter(Collider o) 
		{
			if(o.CompareTag("Player"))
			{
				Invoke("ExitLevel", 0.1f);
			}
		}
		
		void ExitLevel()
		{
			levelCtrl.ExitLevel();
		}
	}
}

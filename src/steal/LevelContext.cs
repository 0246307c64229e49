/*
 * Sets up a level's StrangeIoC bindings. The injected services are marked CrossContext so other
 * contexts share them. The mediator of character views is bound here, along with the commands run
 * on START and on the "ShareScore" and "BackToLevelSelection" events.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using steal.audio;
using steal.character;
using steal.game;
using steal.game.commands;
using steal.hud;

namespace steal
{
	/// <summary>
	/// StrangeIoC context of a level; its bindings are shared with the HUD context, and START
	/// starts the level.
	/// </summary>
	public class LevelContext : strange.extensions.context.impl.MVCSContext
	{
		public LevelContext(MonoBehaviour view, bool autoStartup) : base (view, autoStartup)
		{
		}

		protected override void mapBindings()
		{
			// A SoundManager carried over from an earlier scene is reused.
			SoundManager soundManager = GameObject.FindObjectOfType<SoundManager>();
			// Without one, a new SoundManager is made from the "SoundManager" prefab in Resources,
			// which must carry that component.
			if(soundManager == null)
			{
				GameObject soundManager_instance = GameObject.Instantiate(Resources.Load("SoundManager")) as GameObject;
				soundManager = soundManager_instance.GetComponent<SoundManager>();
			}

			injectionBinder.Bind<SoundManager>().To(soundManager).ToSingleton().CrossContext();
			injectionBinder.Bind<GameScore>().ToSingleton().CrossContext();
			// Binds the scene's LevelController as found once, when the bindings are mapped.
			injectionBinder.Bind<LevelController>().To(GameObject.FindObjectOfType<LevelController>()).CrossContext();
			// Named binding: an injection point must ask for "LevelDispatcher" to get this
			// dispatcher.
			injectionBinder.Bind<IEventDispatcher>().To<EventDispatcher>().ToSingleton().ToName("LevelDispatcher").CrossContext();
			injectionBinder.Bind<HUDViewModel>().ToSingleton().CrossContext();

			mediationBinder.Bind<CharacterView>().To<CharacterMediator>();

			commandBinder.Bind(ContextEvent.START).To<StartLevelCommand>();
			commandBinder.Bind("ShareScore").To<ShareScoreCommand>();
			commandBinder.Bind("BackToLevelSelection").To<BackToLevelSelectionCommand>();
		}
	}
}

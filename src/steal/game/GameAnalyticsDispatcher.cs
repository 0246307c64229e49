/*
 * Subscribes at construction to level and context events and sends each one to GameAnalytics as a
 * design event whose name ends with the loaded scene's name.
 */
using UnityEngine;
using strange.extensions.dispatcher.eventdispatcher.api;

namespace steal.game
{
	/// <summary>
	/// Reports the level's events and score sharing to GameAnalytics as design events named after
	/// the loaded level.
	/// </summary>
	public class GameAnalyticsDispatcher
	{
		public GameAnalyticsDispatcher(IEventDispatcher levelDispatcher, IEventDispatcher contextDispatcher)
		{
			levelDispatcher.AddListener(GameEvents.LevelStarted, () => Report("Level:Started"));
			levelDispatcher.AddListener(GameEvents.PlayerDead, () => Report("Level:PlayerDead"));
			levelDispatcher.AddListener(GameEvents.GameOver, () => Report("Level:GameOver"));
			levelDispatcher.AddListener(GameEvents.LevelPassed, (IEvent evt) =>
			{
				// A LevelPassed sender must attach a LevelPassedEvtData.
				LevelPassedEvtData data = (LevelPassedEvtData)evt.data;
				// Here the scene name follows "Level:Passed:", and the event carries loot plus
				// bonus as its value.
				GA.API.Design.NewEvent("Level:Passed:" + Application.loadedLevelName, data.loot + data.bonus);
			});
			contextDispatcher.AddListener("ShareScore", () => Report("Share:Score"));
		}

		static void Report(string evt)
		{
			GA.API.Design.NewEvent(evt + ":" + Application.loadedLevelName);
		}
	}
}

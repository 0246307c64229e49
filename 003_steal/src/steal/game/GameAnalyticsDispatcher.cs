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
			levelDispatcher.AddListener(GameEvents.LevelStarted, OnLevelStarted);
			levelDispatcher.AddListener(GameEvents.PlayerDead, OnPlayerDead);
			levelDispatcher.AddListener(GameEvents.GameOver, OnGameOver);
			levelDispatcher.AddListener(GameEvents.LevelPassed, OnLevelPassed);
			contextDispatcher.AddListener("ShareScore", OnShareScore);
		}

		void OnLevelStarted()
		{
			GA.API.Design.NewEvent("Level:Started:" + Application.loadedLevelName);
		}

		void OnPlayerDead()
		{
			GA.API.Design.NewEvent("Level:PlayerDead:" + Application.loadedLevelName);
		}

		void OnGameOver()
		{
			GA.API.Design.NewEvent("Level:GameOver:" + Application.loadedLevelName);
		}

		void OnLevelPassed(IEvent evt)
		{
			LevelPassedEvtData data = (LevelPassedEvtData)evt.data;
			GA.API.Design.NewEvent("Level:Passed:" + Application.loadedLevelName, data.loot + data.bonus);
		}

		void OnShareScore()
		{
			GA.API.Design.NewEvent("Share:Score:" + Application.loadedLevelName);
		}
	}
}

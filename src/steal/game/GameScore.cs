using UnityEngine;

namespace steal.game
{
	/// <summary>
	/// Lives and loot of the running level, and its final score. The level's highscore and stars
	/// are kept in PlayerPrefs under "&lt;scene&gt;:highscore" and "&lt;scene&gt;:stars".
	/// </summary>
	public class GameScore
	{
		public int lives;
		public int dollars;
		public LevelScoreSettings scoringSettings = new LevelScoreSettings();

		/// <summary>
		/// Loot plus bonus of the last passed level; 0 after a game over.
		/// </summary>
		public int totalScore { get; private set; }

		/// <summary>
		/// Bonus = seconds under par time x timeBonusPerSecond + lives x scoreBonusPerLife; stars by
		/// the thresholds the total reaches. A total above the stored highscore is saved with its stars.
		/// </summary>
		public LevelPassedEvtData CalculateFinalScore(int seconds)
		{
			LevelScoreSettings s = scoringSettings;
			LevelPassedEvtData evt = new LevelPassedEvtData();
			evt.loot = dollars;
			evt.bonus = Mathf.Max(0, s.parTime - seconds) * s.timeBonusPerSecond + lives * s.scoreBonusPerLife;
			evt.time = seconds;

			totalScore = evt.loot + evt.bonus;
			if(totalScore >= s.threeStarThreshold)
				evt.stars = 3;
			else if(totalScore >= s.twoStarThreshold)
				evt.stars = 2;
			else if(totalScore >= s.oneStarThreshold)
				evt.stars = 1;

			evt.isHighscore = totalScore > GetHighscore();
			if(evt.isHighscore)
			{
				PlayerPrefs.SetInt(Application.loadedLevelName + ":highscore", totalScore);
				PlayerPrefs.SetInt(Application.loadedLevelName + ":stars", evt.stars);
				PlayerPrefs.Save();
			}
			return evt;
		}

		public void GameOver()
		{
			totalScore = 0;
		}

		/// <summary>
		/// The stored highscore of the loaded level, 0 when it has none.
		/// </summary>
		public int GetHighscore()
		{
			return PlayerPrefs.GetInt(Application.loadedLevelName + ":highscore", 0);
		}
	}
}

namespace steal.game
{
	/// <summary>
	/// Events of a level, sent on the "LevelDispatcher".
	/// </summary>
	public enum GameEvents
	{
		Pause,
		PlayerDead,
		LevelStarted,
		LevelPassed,
		PlayerRestarted,
		PlayerWeaponChanged,
		GameOver,
		TutorialPopup
	}

	/// <summary>
	/// Data of GameEvents.Pause: true pauses the level, false resumes it.
	/// </summary>
	public class PauseEvtData
	{
		public bool isPaused;

		public PauseEvtData(bool isPaused)
		{
			this.isPaused = isPaused;
		}
	}

	/// <summary>
	/// Data of GameEvents.LevelPassed: the final score of the level (total = loot + bonus).
	/// </summary>
	public class LevelPassedEvtData
	{
		public int loot;
		public int bonus;
		public float time;
		public int stars;
		public bool isHighscore;
	}

	/// <summary>
	/// Data of GameEvents.TutorialPopup: what the popup shows and whether the controls hide meanwhile.
	/// </summary>
	public class TutorialPopupEvtData
	{
		public string caption;
		public string text;
		public bool hideControls;

		public TutorialPopupEvtData(string caption, string text, bool hideControls)
		{
			this.caption = caption;
			this.text = text;
			this.hideControls = hideControls;
		}
	}
}

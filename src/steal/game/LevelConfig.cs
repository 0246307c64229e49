/*
 * Holds one level's par time, bonus rates and star score thresholds as inspector data.
 * LevelController takes this scoreSettings reference from a LevelConfig it finds in the scene.
 */
using UnityEngine;

namespace steal.game
{
	[System.Serializable]
	public class LevelScoreSettings
	{
		public int parTime = 60;
		public int timeBonusPerSecond = 100;
		public int scoreBonusPerLife = 2500;
	
		public int oneStarThreshold = 10000;
		public int twoStarThreshold = 20000;
		public int threeStarThreshold = 30000;
	}
	
	public class LevelConfig : MonoBehaviour
	{
		public LevelScoreSettings scoreSettings;
	
		void Start() 
		{
			
		}
		
	}
}

using UnityEngine;

namespace steal.game
{
	[System.Serializable]
	public class LevelDesc
	{
		public string sceneFile;
	}


	[System.Serializable]
	public class LevelSetData
	{
		public LevelDesc[] levels;
		public bool locked = true;
	}


	public class LevelPackData : ScriptableObject
	{
		public LevelSetData[] sets;
	}


	public class LevelPackController : MonoBehaviour
	{
		public LevelPackData pack;

		public string levelSelectScene;

		public readonly string tutorialScene = "Tutorial";

		public bool unlockAll = false;

		bool _isTrial = true;

		static bool _started = false;
		static LevelPackController _instance;
		
		
		/// <summary>
		/// The newest instance wins: an earlier one is destroyed and this one persists across scene
		/// loads.
		/// </summary>
		void Awake()
		{
			// Destroy any existing instances
			if(_instance != null)
			{
				Destroy(_instance.gameObject);
			}

			// Set this as the static instance
			_instance = this;

			DontDestroyOnLoad(this);
		}

		void Start() 
		{
			CheckTrialMode();
		}

		void OnApplicationPause(bool paused) 
		{
			if(paused == false)
				DetermineIsTrial ();
		}

		public bool IsTrialMode()
		{ 
			return false;
		}
		
		public void PurchaseApp ()
		{
			_isTrial = false;
			Debug.Log("App purchased. Trial mode is now off.");

			if(!IsTrialMode() && GA.GA_controller != null)
			{
				GA.API.Business.NewEvent("TrialUnlock", "USD", 100);
			}
		}

		public void DetermineIsTrial()
		{
			CheckTrialMode();
		}

		void CheckTrialMode()
		{
			
		}
		
		/// <summary>
		/// Set 0 is always open; a locked set opens once every level of the previous set has a
		/// saved highscore above 0, or when unlockAll is on.
		/// </summary>
		public bool IsLevelSetLocked(int idx) 
		{
			LevelSetData set = pack.sets[idx];

			// The first set is never locked and can't be unlocked
			if(idx == 0)
				return false;

			// If the set is not set as locked, return false
			if(set.locked == false)
				return false;

			// Everything is unlocked
			if(unlockAll)
				return false;

			// Get the last set
			set = pack.sets[idx-1];

			// Check if all the levels in the last set are passed
			for(int i=0; i < set.levels.Length; i++)
			{
				if(IsLevelPassed(set.levels[i].sceneFile) == false)
				{
					return true;
				}
			}

			return false;
		}

		public int GetHighscore(string sceneFile)
		{
			string prefKey = sceneFile + ":highscore";
			return PlayerPrefs.GetInt(prefKey, 0);
		}

		/// <summary>
		/// Assumes currentLevel is in the pack; an unknown scene gives set -1 and an out-of-range
		/// index.
		/// </summary>
		public string GetNextLevel(string currentLevel)
		{
			// Check if tutorial level
			if(string.Equals(currentLevel, tutorialScene, System.StringComparison.OrdinalIgnoreCase))
				return pack.sets[0].levels[0].sceneFile;
			
			int currentSetNum = GetLevelPageByScene(currentLevel);
			int currentLevelIdx = GetLevelIndex(currentLevel);

			// If all levels in the set are passed the next set may follow,
			// otherwise stay within the current set
			if(IsAllLevelsInSetPassed(currentSetNum))
			{
				// If it's the last set of these and the set is filled with beaten levels,
				// return to the FIRST level in the pack
				if(currentSetNum == pack.sets.Length-1 
					&& currentLevelIdx == pack.sets[pack.sets.Length-1].levels.Length-1)
				{
					return pack.sets[0].levels[0].sceneFile;
				}

				// After the last level of the set go to the first level of the next set
				if(currentLevelIdx == pack.sets[currentSetNum].levels.Length-1)
					return pack.sets[currentSetNum+1].levels[0].sceneFile;
				else
					return pack.sets[currentSetNum].levels[currentLevelIdx + 1].sceneFile;
			}
			else // The set still has some levels you need to pass
			{
				// After the last level of the set return to its first level
				if(currentLevelIdx == pack.sets[currentSetNum].levels.Length-1)
					return pack.sets[currentSetNum].levels[0].sceneFile;

				// Otherwise return the next level
				return pack.sets[currentSetNum].levels[currentLevelIdx + 1].sceneFile;
			}

		}

		public int GetLevelPageByScene(string sceneFile)
		{
			for(int i=0; i < pack.sets.Length; i++)
			{
				if(IsLevelInSet(sceneFile, i))
					return i;
			}

			// Level does not exist in any of the sets!
			return -1;
		}

		int GetNumberOfLevelSets()
		{
			return pack.sets.Length;
		}

		// Returns true if the level has been completed
		bool IsLevelPassed(string sceneFile)
		{
			int highScore = GetHighscore(sceneFile);
			return ( highScore > 0 );
		}

		bool IsAllLevelsInSetPassed(int setIdx)
		{
			LevelSetData set = pack.sets[setIdx];
			
			for(int i=0; i < set.levels.Length; i++)
			{
				if(IsLevelPassed(set.levels[i].sceneFile) == false)
				{
					return false;
				}
			}

			// If no unpassed levels are found, return true
			return true;
		}

		/// <summary>
		/// Scene names match case-sensitively here, unlike the tutorial check.
		/// </summary>
		int GetLevelIndex(string sceneFile)
		{
			int pageIdx = GetLevelPageByScene(sceneFile);
			
			// Level wasn't found in any set
			if(pageIdx == -1)
				return -1;

			for(int i=0; i < pack.sets[pageIdx].levels.Length; i++)
			{
				if(string.Equals(pack.sets[pageIdx].levels[i].sceneFile, sceneFile))
				{
					return i;
				}
			}

			// Not supposed to happen
			return -1;
		}

		bool IsLevelInSet(string sceneFile, int setIdx)
		{
			// Grab the level set before processing
			LevelSetData set = pack.sets[setIdx];

			for(int i=0; i < set.levels.Length; i++)
			{
				// Check if scene name exists in the set
				if(string.Equals(set.levels[i].sceneFile, sceneFile))
				{
					return true;
				}
			}

			return false;
		}
	}
}

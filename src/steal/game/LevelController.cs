/*
 * Runs a single level. Start loads the score settings, subscribes to death and pause events and
 * begins a repeating broadcast of frustum planes. StartLevel must run before the player-dependent
 * members are used: it spawns the player at the tagged spawnpoint and points the camera at it.
 * Each death spends a life and, after restartDelay, either respawns the player with the
 * checkpoint's saved dollars and weapon or ends the game. Pause state travels through
 * levelDispatcher's Pause event into OnPause, which drives timeScale and listener volume, and
 * ExitLevel freezes time and dispatches the final score.
 */
using UnityEngine;
using steal.audio;
using steal.character.controller;
using strange.extensions.signal.impl;
using System.Collections.Generic;

namespace steal.game
{
	public class LevelController : strange.extensions.mediation.impl.EventView
	{
        /// <summary>
        /// Dispatched every 0.1 seconds by UpdateLodGroups with the game camera's six frustum
        /// planes.
        /// </summary>
        public Signal<Plane[]> LodUpdate = new Signal<Plane[]>();
	    
		public GameObject playerPrefab;

        public string OnPlayerSpawnSoundID = "playerSpawning";
        public string OnLevelExitSoundID = "playerExitLevel";

	    /// <summary>
	    /// Delay in seconds between a death and the scheduled respawn or game over, counted by
	    /// Invoke in scaled time.
	    /// </summary>
	    public readonly float restartDelay = 2.0f;
        

	    private GameObject _spawnpoint;
		private Transform _lastCheckpoint;
		private Transform _cachedPlayerTransform;
		private GameObject _playerInstance;
	    private PlayerController _playerController;
	    private GameCamera _gameCamera;

	    /// <summary>
	    /// Time.time when the level or a full restart began; levelRuntime subtracts it.
	    /// </summary>
	    private float _levelStartTime;
	    /// <summary>
	    /// _lastScore and _lastWeapon hold the dollars and weapon at the last checkpoint, for
	    /// RestartPlayerAndLevel to restore.
	    /// </summary>
	    private int _lastScore;
        private bool _isPaused;
        

        private string _lastWeapon = "none";

        /// <summary>
        /// Filled by PauseAllAudioSources with the sources it paused at level exit.
        /// </summary>
        private List<AudioSource> _paused_audio_srcs = new List<AudioSource>();

		[Inject]
		public SoundManager soundMgr { get; set; }

		[Inject(strange.extensions.context.api.ContextKeys.CONTEXT_DISPATCHER)]
		public strange.extensions.dispatcher.eventdispatcher.api.IEventDispatcher contextDispatcher { get; set; }
		
		[Inject("LevelDispatcher")]
		public strange.extensions.dispatcher.eventdispatcher.api.IEventDispatcher levelDispatcher { get; set; }
	    
		[Inject]
		public GameScore gameScore { get; set; }
		
		public LevelScoreSettings scoreSettings { get; private set; }

		public Vector3 playerPosition
		{
			get { return GetPlayerOrSpawnpointPosition(); }
		}

		public bool isPlayerGrounded
		{
			get { return IsPlayerGrounded(); }
		}

	    /// <summary>
	    /// This getter and the two weapon getters read _playerController, so they hold values only
	    /// after StartLevel has assigned it.
	    /// </summary>
	    public bool isPlayerDead
	    {
	        get { return _playerController.health.isDead; }
	    }

		public string currentPlayerWeaponName
		{
			get { return _playerController.currentWeaponName; }
		}

		public float currentWeaponRechargeRate
		{
			get { return _playerController.currentWeaponRechargeRate; }
		}
		
		/// <summary>
		/// Time.time does not advance while timeScale is 0, so paused time is left out of the
		/// runtime.
		/// </summary>
		public float levelRuntime
		{
			get { return Time.time - _levelStartTime; }
		}

	    public bool levelStarted { get; private set; }

		public bool levelPassed { get; private set; }

		public bool isPaused 
		{
			get { return _isPaused; }
		}
        
        void Awake() 
		{
			
		}

	    void Start() 
		{
		    base.Start();
		    
			// Without a LevelConfig in the scene, default LevelScoreSettings values are used.
			LevelConfig lvlConfig = FindObjectOfType<LevelConfig>();
			if(lvlConfig == null)
			{
				Debug.LogWarning("Warning, no LevelConfig object found in the scene! Creating dummy level score settings.");
				scoreSettings = new LevelScoreSettings();
			}
			else
			{
				scoreSettings = lvlConfig.scoreSettings;
			}
			
			gameScore.scoringSettings = scoreSettings;
			
			// Death and pause events are handled only once Start has registered these listeners.
			levelDispatcher.AddListener(GameEvents.PlayerDead, this.OnPlayerDeath);
			levelDispatcher.AddListener(GameEvents.Pause, this.OnPause);

			// Ensure the camera hears properly
			AudioListener.volume = 1.0f;
			
			soundMgr.PlayMusic("ingame");

			if(GA._GA_controller != null)
			{
				new GameAnalyticsDispatcher(levelDispatcher, contextDispatcher);
			}
            else
            {
                Debug.LogWarning("GA controller NOT found. Analytics events are not dispatched.");
            }

            // Use PlayerPrefs to count how many levels have been played (always increase counter)
            int levelStartCount = PlayerPrefs.GetInt("level_start_count", 0);
            // Increments on every Start. RestartLevel does not pass through here, so in-scene
            // restarts are not counted. Save writes the value immediately.
            PlayerPrefs.SetInt("level_start_count", levelStartCount + 1);
            PlayerPrefs.Save();

            // Called by method name, so renaming UpdateLodGroups breaks it; it runs every 0.1
            // seconds and reads _gameCamera, which StartLevel assigns.
            InvokeRepeating("UpdateLodGroups", 0.1f, 0.1f);
		}

        void OnApplicationPause(bool gamePaused)
        {
            if (gamePaused)
            {
				// Dispatches a pause only when lives remain, the level is not passed and the game
				// is not already paused. OnPause then sets _isPaused, timeScale and volume.
				if(gameScore.lives != 0 && !levelPassed && !isPaused)
				{
					PauseEvtData dta = new PauseEvtData(gamePaused);
					levelDispatcher.Dispatch(GameEvents.Pause, dta);
				}
            }
            // Sound settings are saved on both pause and resume.
            soundMgr.SaveSettings();
        }

        void UpdateLodGroups()
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(_gameCamera.camera);
            LodUpdate.Dispatch(planes);
        }

		public void ShakeCamera(float duration, float powerX, float powerY)
		{
			_gameCamera.StartShake(duration, powerX, powerY);
		}
		
		public bool IsPointInGameCamera(Vector3 p)
		{
			// Check if point on screen
			Vector3 screenPos = _gameCamera.camera.WorldToViewportPoint(p);
			
			// Viewport coordinates run from 0 to 1 across the view. A point at the screen centre
			// maps to (0.5, 0.5) and passes, while x = 1.2 lies right of the view and fails.
			return (screenPos.y >= 0 && screenPos.y <= 1 && screenPos.x >= 0 && screenPos.x <= 1);
		}

	    public void StartLevel()
	    {
			// Find game camera
			_gameCamera = FindObjectOfType<GameCamera>();
			
			// Find the spawnpoint in the scene
			_spawnpoint = GameObject.FindGameObjectWithTag("Spawnpoint");
			// Without a Spawnpoint-tagged object nothing else is set up: no player, camera target
			// or start time.
			if(_spawnpoint == null)
			{
				Debug.LogError("Level is missing spawnpoint");
			}
			else
			{
				// Make the spawnpoint object invisible
				if(_spawnpoint.renderer != null)
				{
					_spawnpoint.renderer.enabled = false;
				}

			    // Resets time to normal, since pause, exit and game over all set timeScale to 0.
			    Time.timeScale = 1.0f;

				_lastCheckpoint = _spawnpoint.transform;
				gameScore.lives = 3;

				// Spawn player instance at spawnpoint
				_playerInstance = Instantiate(playerPrefab, _lastCheckpoint.position, Quaternion.identity) as GameObject;
				// The prefab must carry a PlayerController; the player accessors, SetCheckpoint
				// and the respawn all use this reference.
				_playerController = _playerInstance.GetComponent<PlayerController>();
				
				_cachedPlayerTransform = _playerInstance.transform;

				// Follow newly spawned player
				_gameCamera.target = _playerInstance.transform;
				
				_levelStartTime = Time.time;
				levelStarted = true;

				// Weapon changes reported by the player are passed on through levelDispatcher as
				// PlayerWeaponChanged.
				_playerController.weaponChanged.AddListener(OnPlayerWeaponChange);

				// Unpause the level
				levelDispatcher.Dispatch(GameEvents.Pause, new PauseEvtData(false));
				
				// An empty or null OnPlayerSpawnSoundID turns off the spawn sound here and in
				// RestartPlayerAndLevel.
				if(!string.IsNullOrEmpty(OnPlayerSpawnSoundID))
				{
					soundMgr.SpawnSound(OnPlayerSpawnSoundID, _lastCheckpoint.position);
				}
				
			}
		}

		public void PickupWeapon(string weaponName)
		{
			Debug.Log("PickupWeapon: " + weaponName);
			
			// A pickup that arrives before StartLevel has spawned the player is logged and
			// otherwise ignored.
			if(_playerController != null)
			{
				_playerController.EnableWeaponByName(weaponName);
			}
		}

		public void PickupGadget(string gadgetName)
		{
			Debug.Log("PickupGadget: " + gadgetName);
			
			if(_playerController != null)
			{
				_playerController.EnableGadgetByName(gadgetName);
			}
		}

		public void SetCheckpoint(Transform tr) 
		{
			// The snapshot taken here is restored after a death. Lives are not part of it, so they
			// keep counting down across respawns.
			_lastCheckpoint = tr;
			// Store scores and state info at the checkpoint
			_lastScore = gameScore.dollars;
			_lastWeapon = _playerController.currentWeaponName;
		}
	    
		public void RestartLevel()
		{
			// Unlike a death respawn, this drops checkpoint progress: back to the spawnpoint with
			// zero dollars, weapon "none" and three lives.
			_lastCheckpoint = _spawnpoint.transform;
			_lastScore = 0;
			_lastWeapon = "none";
			
			levelStarted = true;
			levelPassed = false;

			_levelStartTime = Time.time;

			gameScore.dollars = 0;
			gameScore.lives = 3;
			
			levelDispatcher.Dispatch(GameEvents.LevelStarted);
			
			// Applies the reset snapshot to the existing player instance and dispatches
			// PlayerRestarted, after LevelStarted has already gone out.
			RestartPlayerAndLevel();
		}
		
		public void ExitLevel()
		{
			Debug.Log("Level Exit reached");
			levelPassed = true;
			
			// Unpause the level
			levelDispatcher.Dispatch(GameEvents.Pause, new PauseEvtData(false));
		
			// Order matters here. The unpause dispatch makes OnPause set timeScale and volume to
			// 1, and timeScale is then forced back to 0, so the world stays frozen while the
			// listener stays audible.
			Time.timeScale = 0;

			// Pauses only the sources playing at this moment, so the exit sound requested
			// afterwards is not among them.
			PauseAllAudioSources();

			if(!string.IsNullOrEmpty(OnLevelExitSoundID))
			{
				soundMgr.SpawnSound(OnLevelExitSoundID, _playerInstance.transform.position);
			}

			System.TimeSpan ts = System.TimeSpan.FromSeconds(levelRuntime);
			Debug.Log("Level finished in " + ts.Minutes + " minutes, " + ts.Seconds + " seconds.");
            // Example: a runtime of 75.6 seconds logs 1 minute, 15 seconds and truncates to 75 for
            // scoring. Max keeps the value from dropping below zero.
            int levelCompletionTime = Mathf.Max(0, (int) levelRuntime);
			Debug.Log("Final time " + levelCompletionTime + " seconds");

			LevelPassedEvtData evt = gameScore.CalculateFinalScore(levelCompletionTime);
			
			levelDispatcher.Dispatch(GameEvents.LevelPassed, evt);
		}

		Vector3 GetPlayerOrSpawnpointPosition()
		{
			// _playerInstance is assigned only in StartLevel, so until then the spawnpoint
			// position is returned.
			if(_playerInstance != null)
			{
				return _cachedPlayerTransform.position;
			}
			else
			{
				return _spawnpoint.transform.position;
			}
		}

	    bool IsPlayerGrounded()
	    {
	        if (_playerController == null)
	            return false;
	        
	        return _playerController.isGrounded;
	    }

		void OnPlayerWeaponChange(string weaponName, string weaponMeshName)
		{
			levelDispatcher.Dispatch(GameEvents.PlayerWeaponChanged);
			Debug.Log("PlayerWeaponChange " + weaponName);
		}

	    void OnPlayerDeath()
	    {
	        // Deactivating hides the player while the delayed respawn or game over is pending;
	        // RestartPlayerAndLevel reactivates it.
	        _playerInstance.SetActive(false);
	        gameScore.lives--;

	        // The game is over
			if(gameScore.lives == 0)
			{
				// Example: starting from 3 lives, the first two deaths schedule a respawn and the
				// third drops lives to 0 and schedules GameOver. Both calls are invoked by method
				// name.
				Invoke("GameOver", restartDelay);
			}
			else
			{
				Invoke("RestartPlayerAndLevel", restartDelay);
			}
	    }

        void OnPause(strange.extensions.dispatcher.eventdispatcher.api.IEvent evt)
        {
            // The Pause event must carry PauseEvtData, or this cast throws.
            PauseEvtData dta = (PauseEvtData)evt.data;
            
            _isPaused = dta.isPaused;

            // Pausing mutes the listener and stops scaled time; resuming sets both back to 1,
            // whatever they were before the pause.
            if(dta.isPaused)
            {
                Debug.Log("OnPause: " + dta.isPaused);
                AudioListener.volume = 0;
                Time.timeScale = 0;
            }
            else
            {
                AudioListener.volume = 1;
                Time.timeScale = 1;
            }
        }

	    /// <summary>
	    /// Shared by death respawns and RestartLevel. Position, dollars and weapon come from the
	    /// checkpoint snapshot, so callers must set that snapshot first.
	    /// </summary>
	    void RestartPlayerAndLevel()
	    {
			// Move player to the respawn point and reactivate
		    _playerInstance.transform.position = _lastCheckpoint.position;
	        _playerInstance.SetActive(true);
	        
			gameScore.dollars = _lastScore;

		    _playerController.RestartPlayer();
			// RestartPlayer runs before the weapon is re-enabled; after a full restart _lastWeapon
			// is "none".
			_playerController.EnableWeaponByName(_lastWeapon);

            levelDispatcher.Dispatch(GameEvents.PlayerRestarted);

            // Play the spawn sound at the checkpoint
            if(!string.IsNullOrEmpty(OnPlayerSpawnSoundID))
            {
                soundMgr.SpawnSound(OnPlayerSpawnSoundID, _lastCheckpoint.position);
            }

            soundMgr.PauseMusic(false);

            Debug.Log("Player respawns!");
	    }

	    void GameOver()
	    {
			// Unlike a pause, game over leaves timeScale and volume at 0 until an unpause event or
			// StartLevel restores them.
			Time.timeScale = 0.0f;
			AudioListener.volume = 0.0f;
			gameScore.GameOver();

			levelDispatcher.Dispatch(GameEvents.GameOver);
	    }

		void PauseAllAudioSources()
		{
			AudioSource[] gameAudioSrcs = FindObjectsOfType<AudioSource>();
			
			// Cleared first, so the list holds only the sources paused by the latest call.
			_paused_audio_srcs.Clear();
			
			for(int i=0; i < gameAudioSrcs.Length; i++)
			{
				if(gameAudioSrcs[i].isPlaying == true)
				{
					gameAudioSrcs[i].Pause();
					_paused_audio_srcs.Add(gameAudioSrcs[i]);
				}
			}
		}
	}
}

/*
 * Links the HUD view to the level controller and the sound manager. OnRegister wires buttons,
 * sliders and level dispatcher events to handlers. It then syncs the toggles and sliders with the
 * SoundManager and runs OnLevelStarted once. Update refreshes the money, timer and weapon bar
 * during live play and maps Escape to pause or exit. It also runs a queued next-level request,
 * sending it through the rate popup or an interstitial when one is due. The flags below are
 * written by event handlers and read in Update.
 */
using strange.extensions.mediation.impl;
using steal.game;
using steal.audio;
using UnityEngine;
using System;

namespace steal.hud {
	public class HUDViewMediator : EventMediator {
		/// <summary>
		/// _loadNextLevel is set by the Next button and consumed in Update, so the next-level flow
		/// runs on a later frame.
		/// </summary>
		bool
			_isGameOver,
			_hasWeapon,
			_loadNextLevel;
		#region injection
		[Inject]
		public SoundManager soundMgr { get; set; }	
		[Inject]
		public HUDViewNGUI view { get; set; }
		[Inject]
		public GameScore gameScore { get; set; }
		[Inject]
		public LevelController levelCtrl { get; set; }
		#endregion
		
		public override void OnRegister() {
			view.init();
			view.levelEndScreen.Show(false);
			view.pauseView.Show(false);
			
			UIEventListener.Get(view.levelEndScreen.exitButton).onClick += OnLevelEndExitButtonClicked;
			UIEventListener.Get(view.levelEndScreen.resetLevelButton).onClick += OnResetLevelButtonClicked;
			UIEventListener.Get(view.levelEndScreen.nextButton).onClick += OnNextLevelButtonClicked;
			UIEventListener.Get(view.levelEndScreen.shareButton).onClick += OnShareButtonClicked;
			
			UIEventListener.Get(view.pauseView.retryButton).onClick += OnResetLevelButtonClicked;
			UIEventListener.Get(view.pauseView.continueButton).onClick += OnPauseResumeButtonClicked;
			UIEventListener.Get(view.pauseView.exitButton).onClick += OnPauseExitButtonClicked;
			UIEventListener.Get(view.pauseView.musicToggle.gameObject).onClick += OnMusicToggleClicked;
			UIEventListener.Get(view.pauseView.soundFxToggle.gameObject).onClick += OnSoundFxToggleClicked;
			EventDelegate.Add(view.pauseView.musicVolumeSlider.onChange, OnMusicVolumeChanged);
			EventDelegate.Add(view.pauseView.soundVolumeSlider.onChange, OnSoundVolumeChanged);
			
			UIEventListener.Get(view.popupView.closeBtn).onClick += OnTutorialPopupCloseClicked;
			UIEventListener.Get(view.pauseButton).onClick += OnPauseButtonClicked;
			UIEventListener.Get(view.retryButton).onClick += OnFastResetButtonClicked;
			
			levelCtrl.levelDispatcher.AddListener(GameEvents.Pause, OnPause);
			levelCtrl.levelDispatcher.AddListener(GameEvents.PlayerWeaponChanged, OnWeaponChanged);
			levelCtrl.levelDispatcher.AddListener(GameEvents.LevelPassed, OnLevelPassed);
			levelCtrl.levelDispatcher.AddListener(GameEvents.PlayerDead, OnPlayerDeath);
			levelCtrl.levelDispatcher.AddListener(GameEvents.GameOver, OnGameOver);
			levelCtrl.levelDispatcher.AddListener(GameEvents.LevelStarted, OnLevelStarted);
			levelCtrl.levelDispatcher.AddListener(GameEvents.TutorialPopup, OnTutorialPopup);
			
			soundMgr.OnSoundFxMute.AddListener(OnSoundFxMuted);
			soundMgr.OnMusicMute.AddListener(OnMusicMuted);
			view.pauseView.musicVolumeSlider.value = soundMgr.musicVolume;
			view.pauseView.soundVolumeSlider.value = soundMgr.soundVolume;
			
			// The mute handlers are called by hand once, so the toggles match the current settings
			// before any mute event fires.
			OnSoundFxMuted(soundMgr.isSoundFxMuted);
			OnMusicMuted(soundMgr.isMusicMuted);
			
			// Runs the level-start handler directly, which sets the highscore label and weapon UI
			// for the level already running.
			OnLevelStarted();
			Debug.Log("HUDViewMediator register");
			AdManager.IsTimeToShowInterstitial();
		}
		
		public override void OnRemove() {	
			levelCtrl.levelDispatcher.RemoveListener(GameEvents.LevelPassed, OnLevelPassed);
			Debug.Log("HudViewMediator OnRemove");
		}
		
		void Update() {
			// Live play means the level is not passed, the game is not over and the player is not
			// dead. Only then are the labels refreshed and Escape used for pause.
			if(!levelCtrl.levelPassed && !_isGameOver && !levelCtrl.isPlayerDead) {
				view.dollarLabel.text = "$" + gameScore.dollars;
				view.timerLabel.text = GetLevelRuntimeString();
				
				if(_hasWeapon) {
					view.weaponBar.fillAmount = levelCtrl.currentWeaponRechargeRate;
				}
				
				if(Input.GetKeyUp(KeyCode.Escape)) {
					// Escape first closes an open tutorial popup. Otherwise it dispatches a Pause
					// event that flips the current paused state.
					if(view.popupView.isVisible) {
						OnTutorialPopupCloseClicked(null);
					} else {
						levelCtrl.levelDispatcher.Dispatch(GameEvents.Pause, new PauseEvtData(!levelCtrl.isPaused));
					}
				}
			} else if(levelCtrl.levelPassed || _isGameOver) {
				// After a win or a game over, Escape saves the sound settings and returns to level
				// selection.
				if(Input.GetKeyUp(KeyCode.Escape)) {
					soundMgr.SaveSettings();
					levelCtrl.contextDispatcher.Dispatch("BackToLevelSelection");
				}
			}

			if(_loadNextLevel){
				_loadNextLevel = false;
				
				// The rate popup takes priority over an interstitial. When the popup is shown, its
				// finish callback loads the next level, not this code.
				if(view.rateView.IsTimeShow()) {
					view.rateView.onFinishCallback = LoadNextLevel;
					view.levelEndScreen.Show(false);
					view.rateView.Show(true);
				} else if(AdManager.IsTimeToShowInterstitial()) {
					view.levelEndScreen.Show(false);
					AdManager.ShowLevelCompleteInterstitial( ()=> { LoadNextLevel(); } );
				} else {
					LoadNextLevel();
				}
			}
		}
		
		#region helpers
		string GetLevelRuntimeString() {
			// Shows minutes and seconds only, so 3725 s (1 h 2 min 5 s) displays as 02:05.
			TimeSpan span = TimeSpan.FromSeconds(levelCtrl.levelRuntime);
			string time = string.Format("{0:D2}:{1:D2}", span.Minutes, span.Seconds);
			return time;
		}
		
		void LoadNextLevel()	{
			Holoville.HOTween.HOTween.Kill();
			
			var lpc = GameObject.FindObjectOfType<LevelPackController>();
			if(lpc != null) {
				string nextScene = lpc.GetNextLevel(Application.loadedLevelName);
				// In trial mode, a next level on any page other than 0 is not loaded. Level
				// selection opens on page 1 instead.
				if(lpc.IsTrialMode() && lpc.GetLevelPageByScene(nextScene) != 0) {
					PlayerPrefs.SetInt("level_select_page", 1);
					PlayerPrefs.Save();
					
					levelCtrl.contextDispatcher.Dispatch("BackToLevelSelection");
					return;
				}
				Debug.Log("Loading next level: " + nextScene);
				Application.LoadLevel(nextScene);
			} else if(string.Equals(Application.loadedLevelName, "tutorial", StringComparison.OrdinalIgnoreCase)) {
				Application.LoadLevel("levelPackSelect");
			} else {
				Debug.LogError("Couldn't load next level because no LevelPackController object was found!");
			}
		}

		/// <summary>
		/// Shared by the end screen, the pause menu and fast reset. It restores the controls,
		/// restarts the level, clears game over, redraws the lives and finally unpauses through the
		/// resume handler.
		/// </summary>
		void HandleResetLevelButton(GameObject go) {
			view.levelEndScreen.Show(false);
			view.ShowControls(true);
			
			levelCtrl.RestartLevel();
			_isGameOver = false;
			view.SetLives(gameScore.lives);
			OnPauseResumeButtonClicked(go);
		}
		#endregion

		#region DOMAIN CALLBACKS
		void OnResetLevelButtonClicked(GameObject go) {
			soundMgr.SaveSettings();
			HandleResetLevelButton(go);
		}
		
		void OnFastResetButtonClicked(GameObject go) {
			// Fast reset is ignored while the player is dead.
			if(!levelCtrl.isPlayerDead) {
				HandleResetLevelButton(go);
			}
		}
		
		void OnNextLevelButtonClicked(GameObject go) {
			_loadNextLevel = true;
		}
		
		void OnShareButtonClicked(GameObject go) {
			levelCtrl.contextDispatcher.Dispatch("ShareScore");
		}
		
		void OnLevelEndExitButtonClicked(GameObject go) {
			view.levelEndScreen.Show(false);
			
			// Uses the same order as the next-level path: rate popup, then interstitial, then
			// straight back.
			if(view.rateView.IsTimeShow()) {
				view.rateView.onFinishCallback = BackToLevelSelection;
				view.rateView.Show(true);
			} else if(AdManager.IsTimeToShowInterstitial()) {
				AdManager.ShowLevelCompleteInterstitial( ()=> { BackToLevelSelection(); } );
			} else {
				BackToLevelSelection();
			}
		}
		
		void OnPauseExitButtonClicked(GameObject go) {
			view.pauseView.Show(false);
			// Exiting from pause uses its own interstitial check and never shows the rate popup.
			if(AdManager.IsTimeToShowLevelExitInterstitial()) {
				AdManager.ShowLevelExitInterstitial( ()=> { BackToLevelSelection(); } );
			} else {
				BackToLevelSelection();
			}
		}

	    void BackToLevelSelection() {
			soundMgr.SaveSettings();
			
			//save level select page
			var lpc = GameObject.FindObjectOfType<LevelPackController>();
			if(lpc != null) {
				int levelSelectPage = lpc.GetLevelPageByScene(Application.loadedLevelName);
				// A page of -1 is not saved, so the stored page stays as it was.
				if(levelSelectPage != -1) {
					PlayerPrefs.SetInt("level_select_page", levelSelectPage);
					PlayerPrefs.Save();
				}
			}
			
			levelCtrl.contextDispatcher.Dispatch("BackToLevelSelection");
		}
		
		void OnPauseResumeButtonClicked(GameObject go) {
			soundMgr.SaveSettings();
			levelCtrl.levelDispatcher.Dispatch(GameEvents.Pause, new PauseEvtData(false));
		}
		
		void OnSoundFxToggleClicked(GameObject go) {
			soundMgr.SetSoundFxMute(!soundMgr.isSoundFxMuted);
			view.pauseView.soundVolumeSlider.value = soundMgr.soundVolume;
		}
		
		void OnMusicToggleClicked(GameObject go) {
			// Without game control of music the toggle is shown off, but the mute state is still
			// flipped.
			if(!StealWinMobPlugin.StealPlugin.gameHasControl) {
				view.pauseView.musicToggle.value = false;
			}
			soundMgr.SetMusicMute(!soundMgr.isMusicMuted);
		}
		
		void OnMusicVolumeChanged() {
			var v = view.pauseView.musicVolumeSlider.value;
			// Volume is forced to 0 when the game lacks control. The toggle and slider are then
			// set from the volume the SoundManager actually kept.
			if(StealWinMobPlugin.StealPlugin.gameHasControl == false) {
				v = 0;
			}
			soundMgr.SetMusicVolume(v);
			view.pauseView.musicToggle.value = soundMgr.musicVolume != 0;
			view.pauseView.musicVolumeSlider.value = soundMgr.musicVolume;
		}
		
		void OnSoundVolumeChanged() {
			soundMgr.SetSoundVolume(view.pauseView.soundVolumeSlider.value);
			view.pauseView.soundFxToggle.value = soundMgr.soundVolume != 0;
		}
		
		void OnTutorialPopupCloseClicked(GameObject go) {
			view.popupView.Show(false);
			view.ShowControls(true);
		}
		
		void OnPauseButtonClicked(GameObject go) {
			// Pause is dispatched only during live play and only when not already paused.
			if(!levelCtrl.isPaused && !levelCtrl.levelPassed && !_isGameOver && !levelCtrl.isPlayerDead) {
				soundMgr.SaveSettings();
				levelCtrl.levelDispatcher.Dispatch(GameEvents.Pause, new PauseEvtData(true));
			}
		}
		
		void OnPause(strange.extensions.dispatcher.eventdispatcher.api.IEvent evt) {
			// Reapplies the slider's music volume, so the game-control check runs again on every
			// pause change.
			OnMusicVolumeChanged();
			
			var data = (PauseEvtData)evt.data;
			view.pauseView.Show(data.isPaused);
			// Any tutorial popup is closed and the controls are shown on every pause change,
			// whether pausing or resuming.
			OnTutorialPopupCloseClicked(null);
		}
		
		void OnWeaponChanged() {
			// The name "none" means no weapon. The bar is hidden, the name cleared and the shoot
			// button made transparent, and Update stops filling the bar.
			if(levelCtrl.currentPlayerWeaponName == "none") {
				view.weaponBar.enabled = false;
				_hasWeapon = false;
				view.weaponNameLabel.text = string.Empty;
				view.SetShootButtonAlpha(0);
			} else {
				view.weaponBar.enabled = true;
				_hasWeapon = true;
				view.weaponNameLabel.text = levelCtrl.currentPlayerWeaponName;
				view.SetShootButtonAlpha(1);
			}
		}
		
		void OnPlayerDeath() {
			// Only redraws the lives; game over comes through its own GameOver event.
			view.SetLives(gameScore.lives);
		}
		
		void OnGameOver() {
			_isGameOver = true;
			view.levelEndScreen.SetGameOverValues();
			view.levelEndScreen.Show(true);
			view.ShowControls(false);
		}

		void OnLevelStarted() {
			view.highscoreLabel.text = string.Format("${0}", gameScore.GetHighscore());
			OnWeaponChanged();
		}
		
		void OnTutorialPopup(strange.extensions.dispatcher.eventdispatcher.api.IEvent evt) {
			var data = (TutorialPopupEvtData)evt.data;
			
			if(data.hideControls) {
				view.ShowControls(false);
			}
			
			view.popupView.caption.text = data.caption;
			view.popupView.text.text = data.text;
			view.popupView.Show(true);
		}
		
		void OnLevelPassed(strange.extensions.dispatcher.eventdispatcher.api.IEvent evt) {
			var data = (LevelPassedEvtData)evt.data;
			
			view.levelEndScreen.Show(true);
			view.ShowControls(false);
			// SetValues also starts the star sequence for data.stars.
			view.levelEndScreen.SetValues(data.loot, data.bonus, data.time, data.stars, data.isHighscore);
		}
		
		void OnSoundFxMuted(bool isMuted) {
			view.pauseView.soundFxToggle.value = !isMuted;
		}
		
		void OnMusicMuted(bool isMuted) {
			view.pauseView.musicToggle.value = !isMuted;
			// The slider is reread after a mute change, so it shows the volume the SoundManager
			// now holds.
			view.pauseView.musicVolumeSlider.value = soundMgr.musicVolume;
		}
		#endregion
	}
}

/*
 * Holds the HUD's NGUI widgets, which the mediator drives. They are grouped into serializable
 * sub-panels for the tutorial popup, pause menu and level end screen. init sets up the weapon bar,
 * hides every overlay and hands the SoundManager to the star view. The control methods look up the
 * TouchController lazily among child objects.
 */
using strange.extensions.mediation.impl;
using steal.game;
using steal.audio;
using UnityEngine;
using System;

namespace steal.hud {
	[Serializable]
	public class PopupView {
		public GameObject root;
		public GameObject closeBtn;
		public UILabel caption;
		public UILabel text;
		
		/// <summary>
		/// Set only by Show, so it holds the last requested state.
		/// </summary>
		public bool isVisible { get; private set; }

		public void Show(bool state) {
			NGUITools.SetActive(root, state);
			isVisible = state;
		}
	}
	
	[Serializable]
	public class PauseMenuView {
		public GameObject pauseRoot;
		public UIToggle soundFxToggle;
		public UIToggle musicToggle;
		public GameObject retryButton;
		public GameObject continueButton;
		public GameObject exitButton;
		
		public UISlider musicVolumeSlider;
		public UISlider soundVolumeSlider;
		
		public void Show(bool state) {
			pauseRoot.SetActive(state);
		}
	}
	
	[Serializable]
	public class HUDLevelEndScreen {
		public GameObject levelEndRoot;
		public UILabel lootLabel;
		public UILabel timeLabel;
		public UILabel bonusLabel;
		public UILabel totalScoreLabel;
		public UILabel levelEndMessage;
		public GameObject resetLevelButton;
		public GameObject exitButton;
		public GameObject nextButton;
		public GameObject shareButton;
		
		public GameObject highscoreFlash;
		public ScoreStarsView scoreStarView;

		public void Show(bool state) {
			// Hiding also clears the star view, which stops a pending or running star sequence and
			// its particles.
			if(!state) {
				scoreStarView.Clear();
			}
			levelEndRoot.SetActive(state);
		}
		
		public void SetValues(int loot, int bonus, float time, int stars, bool isHighscore) {
			levelEndMessage.text = "Well done!";
			lootLabel.text = string.Format("${0}", loot);
			// Uses the same mm:ss format as the HUD timer; 95.6 s shows as 01:35.
			TimeSpan span = TimeSpan.FromSeconds(time);
			timeLabel.text = string.Format("{0:D2}:{1:D2}", span.Minutes, span.Seconds);
			bonusLabel.text = string.Format("${0}", bonus);
			// The total is loot plus bonus, so 120 and 30 show as $150.
			totalScoreLabel.text = string.Format("${0}", loot + bonus);
			
			NGUITools.SetActive(highscoreFlash, isHighscore);
			scoreStarView.StartScoreStarSequence(stars);
		}
		
		public void SetGameOverValues() {
			levelEndMessage.text = "Game Over!";
			timeLabel.text = "--:--";
			// Loot is padded to six digits here ($000000), unlike the other labels.
			lootLabel.text = string.Format("${0:D6}", 0);
			bonusLabel.text = string.Format("${0}", 0);
			totalScoreLabel.text = string.Format("${0}", 0);
			
			scoreStarView.SetScoreStars(0);
			NGUITools.SetActive(highscoreFlash, false);
		}
	}

	public class HUDViewNGUI : EventView {
		public UILabel weaponNameLabel;
		public UISprite weaponBar;
		public UILabel levelNumberLabel;
		public UILabel highscoreLabel;
		public UILabel dollarLabel;
		public UILabel timerLabel;
		public PauseMenuView pauseView;
		public HUDLevelEndScreen levelEndScreen;
		public PopupView popupView;
		public RatePopupView rateView;	
		public GameObject controlsRoot;
		public GameObject popupRoot;
		public GameObject pauseButton;
		public GameObject retryButton;
		public GameObject[] lives;
		
		#region screen button position keys
		public static string JUMP_BTN_SCREEN_X_KEY = "jump_btn_x";
		public static string JUMP_BTN_SCREEN_Y_KEY = "jump_btn_y";
		public static string JUMP_BTN_SCREEN_WIDTH_KEY = "jump_btn_width";
		public static string JUMP_BTN_SCREEN_HEIGHT_KEY = "jump_btn_height";
		#endregion
		
		[Inject]
		public SoundManager soundMgr { get; set; }
		[Inject]
		HUDViewModel _hudViewModel { get; set; }
		
		TouchController _controller;
		
		public void init() {
			weaponBar.type = UISprite.Type.Filled;
			weaponBar.fillDirection = UISprite.FillDirection.Horizontal;
			levelNumberLabel.text = Application.loadedLevelName;
			
			popupRoot.SetActive(false);
			levelEndScreen.Show(false);
			pauseView.Show(false);
			rateView.Show(false);

			_controller = GetComponentInChildren<TouchController>();
			// StartStarTween plays star sounds through this reference, so init must run before any
			// star sequence.
			levelEndScreen.scoreStarView.soundMgr = soundMgr;
		}
		
		public void SetLives(int liveCount) {
			// A negative count acts as 0. With three icons and 2 lives, icons 0 and 1 show and
			// icon 2 is hidden.
			int count = Mathf.Max(liveCount, 0);
			for (int i = 0; i < lives.Length; i++)
			{
				lives[i].SetActive(count > i);
			}
		}
		
		public void ShowControls(bool state) {
			// Looks up the controller again if init has not run yet or found none.
			if(_controller == null) {
				_controller = GetComponentInChildren<TouchController>();	
			}
			_controller.ShowControlButtons(state);
		}
		
		public void SetShootButtonAlpha(float v) {
			if(_controller == null) {
				_controller = GetComponentInChildren<TouchController>();	
			}
			_controller.SetButtonAlpha(TouchController.TouchKey.Shoot, v);
		}
	}
}

/*
 * Runs the main menu. Panels fade in and out with alpha tweens, and hidden panels have their
 * colliders turned off so that only the shown panel takes clicks. Options and credits push the
 * panel they replace onto a stack, and Escape or the iOS back buttons pop it back; Escape with an
 * empty stack saves settings and quits. Buttons that leave the scene save sound settings first and
 * load the next scene from the fade's finish callback. Sound controls read from and write to the
 * injected SoundManager, and a successful result from IAPManager hides the unlock buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using steal.game;
using System.Collections;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using steal.audio;

namespace steal.menu
{				
	public class MainMenuView : EventView
	{
		public IAPManager iapManager;
		public readonly string levelPackSelectScene = "levelPackSelect";
		
		public UIPanel credits;
		public UIPanel mainItems;
		public UIPanel options;
        public UIPanel loadingTxt;

		public UIToggle soundFxToggle;
        public UISlider soundFxVolume;
		public UIToggle musicFxToggle;
        public UISlider musicVolume;
		
		public GameObject playBtn;
		public GameObject playBtn2;
        public GameObject editControlsBtn;
        public GameObject optionsBtn;
        public GameObject creditsBtn;
        public GameObject tutorialBtn;
        public GameObject unlockFullGameBtn;
		public GameObject unlockFullGameBtn3;
        public GameObject IOS_optionBackBtn;
        public GameObject IOS_creditsBackBtn;
        
		
		/// <summary>
		/// The panel now shown; every navigation step hides this one before showing the next.
		/// </summary>
		UIPanel _currentPanel;
		UIPanel _prevPanel;
		/// <summary>
		/// Panels to return to, with the most recent on top; its count decides whether Escape goes
		/// back or quits.
		/// </summary>
		Stack<UIPanel>  _panelStack = new Stack<UIPanel>();
		LevelPackController _levelPackController;
		/// <summary>
		/// Set by the injection framework; Start dereferences it, so it has to be injected before
		/// Start runs.
		/// </summary>
		[Inject]
	    public SoundManager soundMgr { get; set; }
			
		void Awake()
		{
			_levelPackController = GameObject.FindObjectOfType<LevelPackController>();
			iapManager = GameObject.FindObjectOfType<IAPManager>();
			// Subscribing here and removing the handler in OnDestroy stops IAPManager from calling
			// this view after it is destroyed.
			iapManager.onRemoveAdsPurchased += OnRemoveAdsPurchasedHandler;
		}
		
		void OnDestroy()
		{
			iapManager.onRemoveAdsPurchased -= OnRemoveAdsPurchasedHandler;
		}
	
		void Start () 
		{
			base.Start();
			_currentPanel = mainItems;
			
			// Each panel is activated but left transparent, so later showing or hiding is only an
			// alpha tween plus a collider switch.
			NGUITools.SetActive(credits.gameObject, true);
			NGUITools.SetActive(options.gameObject, true);
            NGUITools.SetActive(mainItems.gameObject, true);
            NGUITools.SetActive(loadingTxt.gameObject, true);
			
			options.alpha = 0;
            credits.alpha = 0;
            mainItems.alpha = 0;
            loadingTxt.alpha = 0;
			// mainItems keeps its colliders because it is the first panel shown.
			SetColliderState(credits.gameObject, false);
			SetColliderState(options.gameObject, false);
			SetColliderState(loadingTxt.gameObject, false);
			
			UIEventListener.Get(playBtn).onClick += PlayButtonClicked;
			UIEventListener.Get(playBtn2).onClick += PlayButtonClicked;

            UIEventListener.Get(editControlsBtn).onClick += EditControlsButtonClicked;
            UIEventListener.Get(optionsBtn).onClick += OptionsButtonClicked;
            UIEventListener.Get(creditsBtn).onClick += CreditsButtonClicked;
            UIEventListener.Get(tutorialBtn).onClick += TutorialButtonClicked;
			UIEventListener.Get(unlockFullGameBtn).onClick += UnlockGameButtonClicked;
			UIEventListener.Get(unlockFullGameBtn3).onClick += UnlockGameButtonClicked;
            UIEventListener.Get(soundFxToggle.gameObject).onClick += SoundFxToggleClicked;
			UIEventListener.Get(musicFxToggle.gameObject).onClick += MusicToggleClicked;
			
			if(IOS_optionBackBtn != null)
			{
				UIEventListener.Get(IOS_optionBackBtn).onClick += IosOptionBackButton;
			}
			if(IOS_creditsBackBtn != null)
			{
				UIEventListener.Get(IOS_creditsBackBtn).onClick += IosOptionBackButton;
			}
			
            // Controls are set from the saved settings before the sliders' onChange handlers are
            // added, so the handlers don't push values back.
            soundFxToggle.value = !soundMgr.isSoundFxMuted;
            musicFxToggle.value = !soundMgr.isMusicMuted;
            soundFxVolume.value = soundMgr.soundVolume;
            musicVolume.value = soundMgr.musicVolume;
            
            EventDelegate.Add(musicVolume.onChange, OnMusicVolumeChange);
            EventDelegate.Add(soundFxVolume.onChange, OnSoundFxVolumeChange);
            
            // Keeps the music toggle and slider in step whenever SoundManager raises OnMusicMute.
            soundMgr.OnMusicMute.AddListener(OnMusicMute);
            
            ShowPanel(mainItems, null);
            
            // Resets the page LevelSelectionView reads at Start, so level selection opens on page
            // 0 after this menu.
            PlayerPrefs.SetInt("level_select_page", 0);
            PlayerPrefs.Save();
			
			
			AudioListener.volume = 1f;
			
			// If ads are already disabled, the unlock buttons are hidden at once.
			if ( !iapManager.areAdsEnabled() ) {
				SetUnlockedMode();
			}
		}
		
		void OnApplicationPause (bool paused) 
		{
		}
		
		void PlayButtonClicked(GameObject go)
		{
            soundMgr.SaveSettings();
			// The scene loads only after the 0.5 second fade-out finishes.
			HidePanel(_currentPanel, ()=>{
				Application.LoadLevel(levelPackSelectScene);
			});

		}
		
		void IosOptionBackButton(GameObject go)
		{
			if(_panelStack.Count > 0)
			{
				soundMgr.SaveSettings();
				HidePanel(_currentPanel, null);
				// The popped panel becomes current, so a later back press pops the one below it;
				// with an empty stack this handler does nothing.
				UIPanel nextPanel = _panelStack.Pop();
				ShowPanel(nextPanel, null);
				_currentPanel = nextPanel;
			}
		}
		
        void EditControlsButtonClicked(GameObject go)
		{
            soundMgr.SaveSettings();
			HidePanel(_currentPanel, ()=>{

				ShowPanel(loadingTxt, ()=>{
                	Application.LoadLevel("EditControls");
				});
			});
        }
		
        void OptionsButtonClicked(GameObject go)
		{
            HidePanel(_currentPanel, null);
			ShowPanel(options, null);
			// The replaced panel must be pushed before _currentPanel is reassigned, e.g. from main
			// items the stack becomes [mainItems] with options current, and back restores
			// mainItems.
			_panelStack.Push(_currentPanel);

            // The toggles are refreshed from the sound manager each time options open.
            soundFxToggle.value = !soundMgr.isSoundFxMuted;
            musicFxToggle.value = !soundMgr.isMusicMuted;
			_currentPanel = options;
        }
		
        void CreditsButtonClicked(GameObject go)
		{
			HidePanel(_currentPanel, null);
			ShowPanel(credits, null);
			_panelStack.Push(_currentPanel);
			_currentPanel = credits;
        }
		
        void TutorialButtonClicked(GameObject go)
		{
            soundMgr.SaveSettings();
            HidePanel(_currentPanel, ()=>{

                ShowPanel(loadingTxt, ()=>{
                    Application.LoadLevel("Tutorial");
                });
            });
			
			
		}
		
		void UnlockGameButtonClicked(GameObject go)
		{
			// The buttons stay disabled while the purchase is pending and are re-enabled by
			// OnRemoveAdsPurchasedHandler whatever the result.
			SetUnlockButtonsEnabled(false);
			iapManager.PurchaseRemoveAdsIAP();
		}
		
		void OnRemoveAdsPurchasedHandler(bool success)
		{
			SetUnlockButtonsEnabled(true);
			if(success)
			{
				SetUnlockedMode();
			}
		}
		
		void RestoreIAPsClicked(GameObject go)
		{
			iapManager.RestorePurchases();
		}
		
		void SetUnlockButtonsEnabled(bool state)
		{
			unlockFullGameBtn.GetComponent<UIButton>().enabled = state;
			unlockFullGameBtn3.GetComponent<UIButton>().enabled = state;
		}
		
		void SetUnlockedMode()
		{
			NGUITools.SetActive(unlockFullGameBtn, false);
			NGUITools.SetActive(unlockFullGameBtn3, false);
		}

        void SoundFxToggleClicked(GameObject go)
		{
            soundMgr.SetSoundFxMute(!soundFxToggle.value);
            soundFxVolume.value = soundMgr.soundVolume;
        }

		void MusicToggleClicked(GameObject go)
		{
			// When StealPlugin.gameHasControl is false, the toggle is forced off, so the next line
			// mutes music.
			if(!StealWinMobPlugin.StealPlugin.gameHasControl)
				musicFxToggle.value = false;
            soundMgr.SetMusicMute(!musicFxToggle.value);
        }
        
        void OnMusicVolumeChange()
        {
        	float val = musicVolume.value;
			// Same rule as the toggle: without control, any slider value becomes 0.
			if(!StealWinMobPlugin.StealPlugin.gameHasControl)
				val = 0.0f;
            soundMgr.SetMusicVolume(val);
            // Toggle and slider are reset from what the manager stored, e.g. slider 0.7 without
            // control stores 0, turns the toggle off and moves the slider to 0.
            musicFxToggle.value = (soundMgr.musicVolume != 0);
            musicVolume.value = soundMgr.musicVolume;
			
        }
        
        void OnSoundFxVolumeChange()
        {
            soundMgr.SetSoundVolume(soundFxVolume.value);
            // A sound volume of 0 turns the toggle off; any other value turns it on.
            soundFxToggle.value = (soundMgr.soundVolume != 0);
        }
        
        void OnMusicMute(bool isMuted)
        {
            musicFxToggle.value = !isMuted;
            musicVolume.value = soundMgr.musicVolume;
        }
		
		void Update()
		{
	    	// GetKeyUp is true only on the frame the key is released, so one press steps back one
	    	// panel.
	    	if(Input.GetKeyUp(KeyCode.Escape))
			{
				if(_panelStack.Count > 0)
				{
					soundMgr.SaveSettings();
					HidePanel(_currentPanel, null);
					UIPanel nextPanel = _panelStack.Pop();
					ShowPanel(nextPanel, null);
					_currentPanel = nextPanel;
				}
				else
				{
					soundMgr.SaveSettings();
					Application.Quit();
				}
			}
		}
		
		void ShowPanel(UIPanel panel, Action callback)
		{
			float fade_time = 0.5f;
			// Colliders are enabled as the fade-in starts, so the panel takes clicks while it is
			// still fading in.
			SetColliderState(panel.gameObject, true);
			TweenAlpha t = TweenAlpha.Begin(panel.gameObject, fade_time, 1);
			t.style = UITweener.Style.Once;
			// Cleared on finish, as the panel's TweenAlpha is reused by the next fade.
			t.onFinished.Add( new EventDelegate( ()=>{
				t.onFinished.Clear();
				if(callback != null)
					callback();
			}));
		}
		
		void HidePanel(UIPanel panel, Action callback)
		{
			float fade_time = 0.5f;
			// Colliders are turned off before the fade-out starts, so a panel that is fading out
			// no longer takes clicks.
			SetColliderState(panel.gameObject, false);
			TweenAlpha t = TweenAlpha.Begin(panel.gameObject, fade_time, 0.0f);
			t.style = UITweener.Style.Once;
			t.onFinished.Add( new EventDelegate( ()=>{
				t.onFinished.Clear();
				if(callback != null)
					callback();
			}));
		}
		
		void SetColliderState(GameObject root, bool state)
		{
			// Passing true includes inactive children, so their colliders are switched as well.
			Collider[] colliders = root.GetComponentsInChildren<Collider>(true);
			
			for(int i=0; i < colliders.Length; ++i)
			{
				colliders[i].enabled = state;
			}
			
		}
	}
}

/*
 * Drives the level selection screen. Child pages are sorted by object name so that each page's
 * index matches the level set index the pack controller checks for locks. Start restores the saved
 * page and trial state, and every page change goes through SetActivePage; in trial mode that
 * allows only page 0 and shows the upgrade screen for any other page. Escape or the back button
 * sets a flag, which Update turns into a single fade-out followed by a scene load.
 */
using UnityEngine;
using System;

namespace steal.menu
{
	public class LevelSelectionView : MonoBehaviour
	{
		public readonly string levelPackSelectScene = "levelPackSelect";
		public UIPanel loadingText;
		public UIPanel upgradeScreen;
		public UIPanel unlockLevelsPopup;
		
		public GameObject upgradeBackButton;
		public GameObject unlockGameButton;
		public GameObject backToLevelSelectButton;
		
		LevelSelectionPage[] _pages;
		int _currentPage;
		bool _isTrial = true;
		
		steal.game.LevelPackController _packController;
		steal.audio.SoundManager soundMgr;
	
		void Awake()
		{
			_packController = GameObject.FindObjectOfType<steal.game.LevelPackController>();
			_pages = GetComponentsInChildren<LevelSelectionPage>(true);
			// Page index i is later passed to IsLevelSetLocked(i), so object names must sort in
			// level set order; they sort as strings, so "Page10" comes before "Page2".
			Array.Sort(_pages, ( LevelSelectionPage a, LevelSelectionPage b ) => 
			{
				return a.gameObject.name.CompareTo( b.gameObject.name );
			});
			
			// The popup is activated but hidden by alpha 0, so later code shows or hides it just
			// by setting alpha.
			NGUITools.SetActive(unlockLevelsPopup.gameObject, true);
			unlockLevelsPopup.alpha = 0;
			
			for(int i=0; i < _pages.Length; ++i)
			{
				if(_pages[i].prevButton != null)
				{
					UIEventListener.Get(_pages[i].prevButton).onClick += OnPreviousButtonHandler;
				}
				if(_pages[i].nextButton != null)
				{
					UIEventListener.Get(_pages[i].nextButton).onClick += OnNextButtonHandler;
				}
				NGUITools.SetActive(_pages[i].gameObject, true);
			}
			
			UIEventListener.Get(upgradeBackButton).onClick += OnUpgradeScreenBackButtonClicked;
			UIEventListener.Get(unlockGameButton).onClick += OnUnlockGameButtonClicked;
			if(backToLevelSelectButton != null)
			{
				UIEventListener.Get(backToLevelSelectButton).onClick += OnBackToLevelSelectButton;
			}
			
			loadingText.alpha = 0;
			upgradeScreen.alpha = 0;
			
			AudioListener.volume = 1f;
		}
		
		void OnEnable()
		{
			soundMgr = GameObject.FindObjectOfType<steal.audio.SoundManager>();
			if(soundMgr != null)
			{
				soundMgr.PlayMusic("menu");
			}
		}
	
		void Start ()
		{
			_currentPage = PlayerPrefs.GetInt("level_select_page", 0);
			_packController.DetermineIsTrial();
			_isTrial = _packController.IsTrialMode();
			// Trial mode caps the restored page at 1, e.g. a saved page 3 becomes 1, and
			// TrialSetActivePage then shows the upgrade screen.
			if( _isTrial )
				_currentPage = Mathf.Min(1, _currentPage);
			
			SetActivePage(_currentPage);
			
			soundMgr = GameObject.FindObjectOfType<steal.audio.SoundManager>();
			if(soundMgr == null)
			{
				GameObject soundManager = Instantiate(Resources.Load("SoundManager")) as GameObject;
				soundMgr = soundManager.GetComponent<steal.audio.SoundManager>();
				// OnEnable already ran before this manager existed, so it is called again to start
				// the menu music on the new instance.
				OnEnable();
			}
		}
		
		bool _working = false;
		bool _goBack = false;
	
		void Update()
		{
	    	if(Input.GetKeyDown(KeyCode.Escape))
			{
				_goBack = true;
			}
			
			// _working stays true once set, so the fade and scene load start only once while
			// _goBack remains set on later frames.
			if(_goBack && !_working)
			{
				_working = true;
				Util.FadePanel(_pages[_currentPage].panel, ()=>{
					Application.LoadLevel(levelPackSelectScene);
				}, 0f, 0.5f);
			}
		}
		
		void OnApplicationPause (bool paused) 
		{
			if(! paused) {
				// Trial state is read again on resume, and the current page is redrawn with the
				// result.
				_packController.DetermineIsTrial();
				_isTrial = _packController.IsTrialMode();
				SetActivePage(_currentPage);
			}
		}
		
		void SetActivePage(int pageNumber)
		{
			if(_isTrial)
			{
				TrialSetActivePage(pageNumber);
			}
			else
			{
				FullSetActivePage(pageNumber);
			}
		}
		
		void TrialSetActivePage(int pageNumber)
		{
			unlockLevelsPopup.alpha = 0;
				
			// Page 0 is shown as in the full game; any other page locks and hides every page and
			// shows only the upgrade screen.
			if(pageNumber == 0)
			{
				FullSetActivePage(pageNumber);
			}
			else
			{
				for(int i=0; i < _pages.Length; ++i)
				{
					_pages[i].SetLocked(true);
					_pages[i].Show(false);
				}
				upgradeScreen.alpha = 1;
			}
			
		}
		
		void FullSetActivePage(int pageNumber)
		{
			upgradeScreen.alpha = 0;
			for(int i=0; i < _pages.Length; ++i)
			{
				_pages[i].SetLocked( _packController.IsLevelSetLocked(i) );
				_pages[i].Show( i == pageNumber );
			}
			
			// The unlock popup shows over a page whose level set is locked, e.g. a locked page 2
			// gives alpha 1.
			if(_packController.IsLevelSetLocked(pageNumber))
				unlockLevelsPopup.alpha = 1;
			else
				unlockLevelsPopup.alpha = 0;
		}
		
		void OnBackToLevelSelectButton(GameObject go)
		{
			_goBack = true;
		}
		
		void OnPreviousButtonHandler(GameObject go)
		{
			_currentPage--;
			SetActivePage(_currentPage);
		}
		
		void OnNextButtonHandler(GameObject go)
		{
			if(_currentPage < _pages.Length - 1)
			{
				_currentPage++;
				SetActivePage(_currentPage);
			}
		}
		
		void OnUpgradeScreenBackButtonClicked(GameObject go)
		{
			SetActivePage(0);
		}
		
		void OnUnlockGameButtonClicked(GameObject go)
		{
			// The unlock is applied only if the controller no longer reports trial mode right
			// after PurchaseApp returns; page 1 is then shown as the first page past the trial.
			_packController.PurchaseApp();
			if(!_packController.IsTrialMode())
			{
				_isTrial = false;
				SetActivePage(1);
			}
		}
	}
}

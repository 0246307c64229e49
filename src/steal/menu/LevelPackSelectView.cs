/*
 * Runs the level pack menu: it wires buttons to scene loads, makes sure a SoundManager exists and
 * plays menu music. The remove-ads button is shown only while IAPManager reports ads enabled. A
 * click disables the button until onRemoveAdsPurchased fires, which re-enables it and hides it if
 * ads are now off.
 */
using UnityEngine;

using steal.game;
using steal.audio;

namespace steal.menu {
	public class LevelPackSelectView : MonoBehaviour {
		
		public GameObject backButton;
		public GameObject removeAdsButton;
		public UIPanel levelSelectPanel;
		
		public GameObject levelPackButton1;
		public string levelSelectScene1;
		
		public GameObject levelPackButton2;
		public string levelSelectScene2;
		
		public GameObject levelPackButton3;
		public string levelSelectScene3;
		
		private SoundManager soundMgr;
		
		private IAPManager _iapManager;
		
		void Start () {
			// Any existing LevelPackController is destroyed when this menu starts.
			LevelPackController lpc = FindObjectOfType(typeof(LevelPackController)) as LevelPackController;
			if (lpc != null) {
				Destroy(lpc.gameObject);
			}
			
			_iapManager = FindObjectOfType(typeof(IAPManager)) as IAPManager;
			
			UIEventListener.Get(levelPackButton1).onClick += OnLevelPack1Click;
			UIEventListener.Get(levelPackButton2).onClick += OnLevelPack2Click;
			UIEventListener.Get(levelPackButton3).onClick += OnLevelPack3Click;
			
			UIEventListener.Get(backButton).onClick += OnBackButtonClick;
			UIEventListener.Get(removeAdsButton).onClick += OnRemoveAdsButtonClick;
			
			soundMgr = FindObjectOfType(typeof(SoundManager)) as SoundManager;
			if (soundMgr == null) {
				GameObject go = Instantiate(Resources.Load("SoundManager")) as GameObject;
				soundMgr = go.GetComponent<SoundManager>();
				// OnEnable ran before Start and found no SoundManager, so it is called again to
				// start music on the new one.
				OnEnable();
			}
			
			// Unsubscribed in OnDestroy, because the IAPManager object persists across scene
			// loads.
			_iapManager.onRemoveAdsPurchased += OnRemoveAdsPurchasedHandler;
			removeAdsButton.SetActive(_iapManager.areAdsEnabled());
		}
		
		void OnDestroy() {
			_iapManager.onRemoveAdsPurchased -= OnRemoveAdsPurchasedHandler;
		}
		
		void OnEnable() {
			soundMgr = FindObjectOfType(typeof(SoundManager)) as SoundManager;
			if (soundMgr != null) {
				soundMgr.PlayMusic("menu");
			}
		}
		
		void Update() {
			if (Input.GetKeyUp(KeyCode.Escape)) {
				// Escape, which is the Android back key in Unity, acts as the back button.
				OnBackButtonClick(null);
			}
		}
		
		private void OnRemoveAdsPurchasedHandler(bool success) {
			// Runs for both outcomes, so a failed purchase re-enables the button and leaves it
			// visible.
			removeAdsButton.GetComponent<UIButton>().enabled=true;
			removeAdsButton.SetActive(_iapManager.areAdsEnabled());
		}
		
		private void OnRemoveAdsButtonClick(GameObject go) {
			removeAdsButton.GetComponent<UIButton>().enabled=false;
			_iapManager.PurchaseRemoveAdsIAP();
		}
		
		private void OnLevelPack1Click(GameObject go) {
			LoadLevelSelect(levelSelectScene1);
		}
		
		private void OnLevelPack2Click(GameObject go) {
			LoadLevelSelect(levelSelectScene2);
		}
		
		private void OnLevelPack3Click(GameObject go) {
			LoadLevelSelect(levelSelectScene3);
		}
		
		private void LoadLevelSelect(string scene) {
			Application.LoadLevel(scene);
		}
		
		private void OnBackButtonClick(GameObject go) {
			LoadLevelSelect("mainMenu");
		}
	} // End of class LevelPackSelectView
} // End of namespace steal.menu

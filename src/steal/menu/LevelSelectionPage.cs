/*
 * Stands for one page of level buttons. Show applies the stored lock state to its buttons and sets
 * the panel alpha. LoadLevel fades the panel out, fades the parent view's loading text in, then
 * loads the scene. Show must run first, since it fetches the panel.
 */
using UnityEngine;

namespace steal.menu {
	 public class LevelSelectionPage : MonoBehaviour {
		// Public Members
		public GameObject nextButton;
		public GameObject prevButton;
		
		// Private members
		private bool _isLocked;
		private UIPanel _panel;
		
		public UIPanel panel {get{return _panel;}}
		
		private bool _isLoading;
		
		void Awake() {
			
		}
		
		void OnEnable() {
			
		}
		
		// Use this for initialization
		void Start () {
		
		}
		
		public void Show(bool state) {
			_panel = GetComponent<UIPanel>();
			
			SetLockedState(_isLocked);
			
			if (nextButton != null) {
				nextButton.collider.enabled = true;
			}
			if (prevButton != null) {
				prevButton.collider.enabled = true;
			}
			
			_panel.alpha = state ? 1 : 0;
		}
		
		public void SetLocked(bool state) {
			_isLocked = state;
		}
		
		public void LoadLevel(string sceneName) {
			// The flag is never reset, so each page starts at most one load.
			if (!_isLoading) {
				_isLoading = true;
				ActualLevelLoading(sceneName);
			}
		}
		
		private void ActualLevelLoading(string sceneName) {
			// All child colliders, inactive ones included, are switched off so nothing else can be
			// clicked during the fades.
			Collider[] colliders = GetComponentsInChildren<Collider>(true);
			for (int i=0; i<colliders.Length; i++) {
				colliders[i].enabled = false;
			}
			
			LevelSelectionView view = NGUITools.FindInParents<LevelSelectionView>(gameObject);
			
			Util.FadePanel(_panel, ()=>{
				Util.FadePanel(view.loadingText, ()=>{
					Application.LoadLevel(sceneName);
				}, 1, 0.5f);
			}, 0, 0.5f);
		}
		
		private void SetLockedState(bool state) {
			LevelSelectionButton[] buttons = GetComponentsInChildren<LevelSelectionButton>(true);
			
			for (int i=0; i<buttons.Length; i++) {
				buttons[i].SetLocked(state);
			}
		}
	}
}

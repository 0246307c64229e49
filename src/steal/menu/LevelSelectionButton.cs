/*
 * Each time it is enabled, shows one level's saved stars and highscore from PlayerPrefs, keyed by
 * scene name. On click it asks the parent LevelSelectionPage to load that scene. SetLocked greys
 * out its labels and disables its collider.
 */
using UnityEngine;

namespace steal.menu {
	public class LevelSelectionButton : MonoBehaviour {
		public string sceneName;
		public UILabel stars;

		public UILabel highscore;
		
		public UILabel levelNumber;
		
		public bool isLocked {get;set;}
		
		private string _levelNumberStr;
		
		void Awake() {
			if (levelNumber == null) {
				// Used only when levelNumber isn't set in the inspector; the child must be named
				// LevelNumber.
				GameObject label = gameObject.transform.FindChild("LevelNumber").gameObject;
				if (label != null) {
					levelNumber = label.GetComponent<UILabel>();
					_levelNumberStr = levelNumber.text;
				}
			}
		}
		
		void OnEnable() {
			stars.text = GetLevelStarsAsString();
			highscore.text = GetLevelHighscoreAsString();
		}
		
		// Use this for initialization
		void Start () {
			UIEventListener.Get(gameObject).onClick += ButtonClickHandler;
		}
		
		public void SetLocked(bool state) {
			collider.enabled = !state;
			
			UIButton b = GetComponent<UIButton>();
			
			highscore.color = state ? b.disabledColor : b.defaultColor;
			stars.color = state ? b.disabledColor : b.defaultColor;
			levelNumber.color = state ? b.disabledColor : b.defaultColor;
			b.UpdateColor(!state, true);
			
		}
		
		private void ButtonClickHandler(GameObject go) {
			LevelSelectionPage page = transform.parent.GetComponent<LevelSelectionPage>();
			page.LoadLevel(sceneName);
		}
		
		private string GetLevelStarsAsString() {
			string key = sceneName+":stars";
			int val =  PlayerPrefs.GetInt(key, 0);
			string outputStars = "-";
			// Values other than 1 to 3, including the default 0 for a level never saved, show a
			// dash.
			if (val == 1) {
				outputStars = "*";
			} else if (val == 2) {
				outputStars = "**";
			} else if (val == 3) {
				outputStars = "***";
			}
			return outputStars;
		}
		
		private string GetLevelHighscoreAsString() {
			string key = sceneName+":highscore";
			int val =  PlayerPrefs.GetInt(key, 0);
			
			// Example: a stored 1500 shows as $1500.
			return string.Format("${0}",val);
			
		}
	} // End of class LevelSelectionButton
} // End of namespace steal.menu

/*
 * Shows a rate-the-app prompt on an NGUI panel and reports back through onFinishCallback. Show
 * fades the panel in and only then enables its child colliders. No stores the rated flag in
 * PlayerPrefs and fades out before calling back. Yes stores the flag and asks UniRate to rate, and
 * OnApplicationPause then makes the call back.
 */
using UnityEngine;
using System;

public class RatePopupView : MonoBehaviour {
	public GameObject yesBtn;
	public GameObject noBtn;
	public Action onFinishCallback;
	
	private UIPanel _panel;
	private bool _rated;
	
	void Awake() {
		_panel = GetComponent<UIPanel>();
		
		UIEventListener.Get(noBtn).onClick += NoButtonCallback;
		UIEventListener.Get(yesBtn).onClick += YesButtonCallback;
	}
	
	void Start() {

	}
	
	/// <summary>
	/// After Yes opens the store, the flow continues once, when the app comes back to the foreground.
	/// </summary>
	private void OnApplicationPause(bool paused) {
		if(!paused && _rated && onFinishCallback != null) {
			_rated = false;
			onFinishCallback.Invoke();
		}
	}
	
	/// <summary>
	/// The prompt is due once the level start count reaches 4 and no rated flag is stored. With a
	/// count of 3 this returns false; with 4 and rated 0 it returns true.
	/// </summary>
	public bool IsTimeShow() {
		int count = PlayerPrefs.GetInt("level_start_count", 0);
		int rated = PlayerPrefs.GetInt("rated", 0);
		return (rated == 0 && count >= 4);
	}
	
	public void Show(bool state) {
		if(state) {
			// Colliders are enabled only after the fade-in ends, so a button cannot be pressed
			// while the panel is still invisible.
			FadePanel(_panel, ()=> { SetColliders(true); } , 1f);
		} else {
			SetColliders(false);
			_panel.alpha = 0;
		}
	}
	
	private void SetColliders(bool state) {
		var colliders = GetComponentsInChildren<Collider>(true);
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = state;
		}
	}
	
	private void YesButtonCallback(GameObject go) {
		_rated = true;
		
		PlayerPrefs.SetInt("rated", 1);
		PlayerPrefs.Save();
		
		UniRate.Instance.RateIfNetworkAvailable();
	}
	
	private void NoButtonCallback(GameObject go) {
		PlayerPrefs.SetInt("rated", 1);
		PlayerPrefs.Save();
		
		// Colliders are disabled before the fade-out, so a second press cannot start another fade
		// or callback.
		SetColliders(false);
		FadePanel(_panel, ()=> { if(onFinishCallback != null) { onFinishCallback.Invoke(); } } , 0f);
	}
	
	void FadePanel(UIPanel panel, Action callback, float alpha, float fade_time = 0.5f, float delay = 0) {
		TweenAlpha t = TweenAlpha.Begin(panel.gameObject, fade_time, alpha);
		t.delay = delay;
		t.method = UITweener.Method.EaseInOut;
		t.style = UITweener.Style.Once;
		// Handlers are cleared first, so a later fade on the same panel does not rerun this
		// callback.
		EventDelegate.Add(t.onFinished, ()=> { 
			t.onFinished.Clear();
			if(callback != null) { 
				callback.Invoke(); 
			}
		});
	}
}

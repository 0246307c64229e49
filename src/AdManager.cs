/*
 * Routes Chartboost interstitials for the level-complete and quit locations and Vungle video ads
 * through static calls. Awake wires the SDK callbacks once and Start requests caching of both
 * interstitial locations. Each Show or Display call adds a one-shot handler to a static event,
 * which the SDK callbacks raise when the ad closes or, for interstitials, fails to load.
 */
using UnityEngine;
using System;
using ChartboostSDK;

public class AdManager: MonoBehaviour {
	public static bool showInterstitials = true;
	public static bool showVideoAds = true;

	public static event Action levelCompletedInterstitialDismissed;
	public static event Action levelExitInterstitialDismissed;
	public static event Action videoAdDismissed;

	private static VunglePlugin _vungle;
	/// <summary>
	/// Static, so only the first AdManager to wake subscribes the SDK callbacks and creates the
	/// Vungle object; later instances skip that block but still run Start.
	/// </summary>
	private static bool _initialized;

	void Awake() {
		if (!_initialized) {
			Chartboost.didDismissInterstitial += OnInterstitialDismissed;
			Chartboost.didFailToLoadInterstitial += OnInterstitialLoadFailed;
			Chartboost.setAutoCacheAds(true);
			Chartboost.setShouldRequestInterstitialsInFirstSession(true);

			GameObject vungleGO = new GameObject("VunglePlugin");
			_vungle = vungleGO.AddComponent<VunglePlugin>();
			VunglePlugin.videoAdEndedEvent += OnVungleVideoAdEnded;
			_vungle.Init("VUNGLE_APP_ID");
			
			_initialized = true;
			Debug.Log("AdManager awake");
		}
	}

	void Start() {
		Chartboost.cacheInterstitial(CBLocation.LevelComplete);
		Chartboost.cacheInterstitial(CBLocation.Quit);
	}

	public static bool IsTimeToShowVideo() {
		return showVideoAds && _vungle.IsVideoAvailable();
	}

	/// <summary>
	/// The handler removes itself before running the callback, so it fires on one dismissal only;
	/// if several calls are pending, the first dismissal runs them all. callback must not be null
	/// here.
	/// </summary>
	public static void DisplayVideoAd(Action callback) {
		Action handler = null;
		handler = delegate {
			videoAdDismissed -= handler;
			callback();
		};
		videoAdDismissed += handler;
		_vungle.DisplayAdvert();
	}

	/// <summary>
	/// Requests a cache when nothing is ready, yet returns true only if showInterstitials is set
	/// and an ad is already available at the moment of the second check.
	/// </summary>
	public static bool IsTimeToShowInterstitial() {
		if (showInterstitials && !Chartboost.hasInterstitial(CBLocation.LevelComplete))
			Chartboost.cacheInterstitial(CBLocation.LevelComplete);
		return showInterstitials && Chartboost.hasInterstitial(CBLocation.LevelComplete);
	}

	public static bool IsTimeToShowLevelExitInterstitial() {
		if (showInterstitials && !Chartboost.hasInterstitial(CBLocation.Quit))
			Chartboost.cacheInterstitial(CBLocation.Quit);
		return showInterstitials && Chartboost.hasInterstitial(CBLocation.Quit);
	}

	public static void ShowLevelCompleteInterstitial(Action callback) {
		Action handler = null;
		handler = delegate {
			levelCompletedInterstitialDismissed -= handler;
			if (callback != null)
				callback();
		};
		levelCompletedInterstitialDismissed += handler;
		Chartboost.showInterstitial(CBLocation.LevelComplete);
	}

	public static void ShowLevelExitInterstitial(Action callback) {
		Action handler = null;
		handler = delegate {
			levelExitInterstitialDismissed -= handler;
			if (callback != null)
				callback();
		};
		levelExitInterstitialDismissed += handler;
		Chartboost.showInterstitial(CBLocation.Quit);
	}

	/// <summary>
	/// Re-caches the location just shown so a later IsTimeTo check can find an ad, then releases
	/// whatever one-shot handlers are waiting on it.
	/// </summary>
	void OnInterstitialDismissed(CBLocation location) {
		if (location == CBLocation.LevelComplete) {
			Chartboost.cacheInterstitial(CBLocation.LevelComplete);
			if (levelCompletedInterstitialDismissed != null)
				levelCompletedInterstitialDismissed();
		}
		else if (location == CBLocation.Quit) {
			Chartboost.cacheInterstitial(CBLocation.Quit);
			if (levelExitInterstitialDismissed != null)
				levelExitInterstitialDismissed();
		}
	}

	/// <summary>
	/// Raising the dismissed events on a load failure lets callers waiting in
	/// ShowLevelCompleteInterstitial or ShowLevelExitInterstitial continue even when no ad appears.
	/// </summary>
	void OnInterstitialLoadFailed(CBLocation location, CBImpressionError error) {
		if (location == CBLocation.LevelComplete) {
			if (levelCompletedInterstitialDismissed != null)
				levelCompletedInterstitialDismissed();
		}
		else if (location == CBLocation.Quit) {
			Chartboost.cacheInterstitial(CBLocation.Quit);
			if (levelExitInterstitialDismissed != null)
				levelExitInterstitialDismissed();
		}
	}

	void OnVungleVideoAdEnded() {
		if (videoAdDismissed != null)
			videoAdDismissed();
	}
}

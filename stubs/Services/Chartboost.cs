// Plain stand-in for the Chartboost ad SDK (ChartboostSDK): no ads are fetched; a cached location shows a blank
// ad at once. Not part of the game.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK {
	public enum CBImpressionError { NoAdFound }

	/// <summary>An ad location; only the named ones exist, so they compare by reference.</summary>
	public sealed class CBLocation {
		public static readonly CBLocation LevelComplete = new CBLocation("Level Complete");
		public static readonly CBLocation Quit = new CBLocation("Quit");

		private readonly string _name;
		private CBLocation(string name) { _name = name; }

		public override string ToString() { return _name; }
	}

	public static class Chartboost {
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

		private static readonly HashSet<CBLocation> _cached = new HashSet<CBLocation>();

		// The game's caching settings; nothing here depends on them.
		public static void setAutoCacheAds(bool autoCache) { }
		public static void setShouldRequestInterstitialsInFirstSession(bool shouldRequest) { }

		public static void cacheInterstitial(CBLocation location) { _cached.Add(location); }
		public static bool hasInterstitial(CBLocation location) { return _cached.Contains(location); }

		/// <summary>Shows (and uses up) the cached blank ad and raises the dismissal at once; with none cached the
		/// load failure is raised instead.</summary>
		public static void showInterstitial(CBLocation location) {
			if (_cached.Remove(location)) {
				Debug.Log("Chartboost stand-in: a blank interstitial shows at " + location);
				if (didDismissInterstitial != null) didDismissInterstitial(location);
			} else if (didFailToLoadInterstitial != null) {
				didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
			}
		}
	}
}

// Plain stand-in for the Chartboost ad SDK (ChartboostSDK): no ads are fetched; a cached location shows a blank
// ad at once. Not part of the game.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK {
	public enum CBImpressionError { Internal, InternetUnavailable, NoAdFound }

	/// <summary>An ad location, equal to any other location of the same name.</summary>
	public sealed class CBLocation {
		public static readonly CBLocation LevelComplete = new CBLocation("Level Complete");
		public static readonly CBLocation Quit = new CBLocation("Quit");

		private readonly string _name;
		private CBLocation(string name) { _name = name; }

		public override string ToString() { return _name; }
		public override bool Equals(object other) { return other is CBLocation && ((CBLocation)other)._name == _name; }
		public override int GetHashCode() { return _name.GetHashCode(); }
		public static bool operator ==(CBLocation a, CBLocation b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
		public static bool operator !=(CBLocation a, CBLocation b) { return !(a == b); }
	}

	public static class Chartboost {
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

		private static readonly HashSet<CBLocation> _cached = new HashSet<CBLocation>();
		internal static bool autoCacheAds { get; private set; }
		internal static bool requestInterstitialsInFirstSession { get; private set; }

		public static void setAutoCacheAds(bool autoCache) { autoCacheAds = autoCache; }
		public static void setShouldRequestInterstitialsInFirstSession(bool shouldRequest) { requestInterstitialsInFirstSession = shouldRequest; }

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

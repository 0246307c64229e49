using UnityEngine;
using strange.extensions.mediation.impl;
using steal.game;

/// <summary>
/// Loot pickup: when the player enters its trigger its value goes to the level's dollars and it
/// disappears.
/// </summary>
public class LootItem : EventView {
	public int value = 100;

	[Inject]
	public GameScore gameScore { get; set; }

	private bool _collected;

	void OnTriggerEnter(Collider o) {
		if (!_collected && o.CompareTag("Player")) {
			_collected = true;
			gameScore.dollars += value;
			Destroy(gameObject);
		}
	}
}

using UnityEngine;

/// <summary>
/// Drops loot at its position: all of the collection's "always" items plus minDropCount to
/// maxDropCount of its random items.
/// </summary>
public class LootDropper : MonoBehaviour {
	public LootCollection lootCollection;

	public void SpawnLootItem() {
		Vector3 pos = transform.position;
		for (int i=0;i<lootCollection.always.Count;i++) {
			Instantiate(lootCollection.always[i], pos, Quaternion.identity);
		}

		int count = Random.Range(lootCollection.minDropCount, lootCollection.maxDropCount + 1);
		for (int i=0;i<count && lootCollection.randomItems.Count > 0;i++) {
			LootItem item = lootCollection.randomItems[Random.Range(0, lootCollection.randomItems.Count)];
			Instantiate(item, pos, Quaternion.identity);
		}
	}
}

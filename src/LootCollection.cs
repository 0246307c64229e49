/*
 * Data asset: guaranteed drops, random candidates and drop-count bounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootCollection: ScriptableObject {
	public List<GameObject> always;
	public List<LootItem> randomItems;
	public int minDropCount;
	public int maxDropCount;
}

/*
 * Keeps one pool per prefab and hands out instances that are placed, rotated and activated as if
 * newly instantiated. Pools are matched by prefab name, so two prefabs with the same name share
 * one pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectPool : MonoBehaviour {


	public class PoolDesc {
		public string name;
		public Pool pool;
	}

	private List<PoolDesc> _poolList = new List<PoolDesc>();


	void Start () {
	
	}
	
	/// <summary>
	/// A second call with the same prefab name is ignored, so the first pool's size stays.
	/// </summary>
	public void AddPool(GameObject prefab, int size = 4) {
		if (GetPoolDescByName(prefab.name) == null) {
			PoolDesc desc = new PoolDesc();
			desc.name = prefab.name;
			desc.pool = new Pool(size,prefab,this.transform);
			_poolList.Add(desc);
			Debug.Log("Pool for prefab " + prefab.name + " created, size " + size);
		}
	}

	public GameObject Instantiate(GameObject prefab, Vector3 pos, Quaternion rot) {
		GameObject obj = null;

		PoolDesc desc = GetPoolDescByName(prefab.name);

		// Returns null after logging when AddPool was never called for this prefab name.
		if (desc == null) {
			Debug.LogError("no pool for " + prefab.name + " found!");
		}
		else {
			obj = desc.pool.GetInstance();
			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.SetActive(true);
		}
		return obj;
	}


	private PoolDesc GetPoolDescByName(string name) {
		for (int i=0;i<_poolList.Count;i++) {
			if (_poolList[i].name == name) {
				return _poolList[i];
			}
		}
		return null;
	}


}

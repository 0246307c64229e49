using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Inactive copies of a prefab kept under a parent and handed out again; makes a new copy when all
/// are out.
/// </summary>
public class Pool {
	public string name { get; private set; }

	private GameObject _prefab;
	private Transform _parent;
	private List<GameObject> _free = new List<GameObject>();

	public Pool(int size, GameObject prefab, Transform parent) {
		name = prefab.name;
		_prefab = prefab;
		_parent = parent;
		for (int i=0;i<size;i++) {
			_free.Add(CreateInstance());
		}
	}

	/// <summary>
	/// Adopts an object made elsewhere: an inactive one is free at once, an active one once released.
	/// </summary>
	public void AddInstance(GameObject obj) {
		obj.transform.parent = _parent;
		if (!obj.activeSelf) {
			_free.Add(obj);
		}
	}

	/// <summary>
	/// A free copy, still inactive: the caller places and activates it.
	/// </summary>
	public GameObject GetInstance() {
		while (_free.Count > 0) {
			GameObject obj = _free[_free.Count-1];
			_free.RemoveAt(_free.Count-1);
			// skips copies destroyed meanwhile (e.g. with their scene)
			if (obj != null) {
				return obj;
			}
		}
		return CreateInstance();
	}

	public void Release(GameObject obj) {
		obj.SetActive(false);
		if (!_free.Contains(obj)) {
			_free.Add(obj);
		}
	}

	private GameObject CreateInstance() {
		GameObject obj = GameObject.Instantiate(_prefab) as GameObject;
		obj.SetActive(false);
		obj.transform.parent = _parent;
		return obj;
	}
}

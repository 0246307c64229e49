/*
 * Awake builds one Pool per inspector-configured PoolDesc, parented under this object, and
 * publishes the manager through the static instance property. GetPool searches the list linearly
 * by each pool's name and returns null when none matches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace steal.game {
	[System.Serializable]
	public class PoolDesc {
		public GameObject prefab;
		public int capacity = 10;
	}

	public class ObjectPoolManager:MonoBehaviour {

		public PoolDesc[] pools;

		public static ObjectPoolManager instance { get; private set; }

		private List<Pool> _poolList;

		void Awake () {
			_poolList = new List<Pool>();
			for (int i=0;i<pools.Length;i++) {
				Pool pool = new Pool(pools[i].capacity,pools[i].prefab,transform);
				_poolList.Add(pool);
			}
			instance = this;
		}


		public Pool GetPool(string name) {
			for (int i=0;i<_poolList.Count;i++) {
				if (_poolList[i].name == name) {
					return _poolList[i];
				}
			}
			return null;
		}





	}
}

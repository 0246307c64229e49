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

		private List<Pool> _poolDict;

		/// <summary>
		/// instance is set only after all pools are built; with several managers it holds the last
		/// one to wake.
		/// </summary>
		void Awake () {
			_poolDict = new List<Pool>();
			for (int i=0;i<pools.Length;i++) {
				string name = pools[i].prefab.name;
				Pool pool = new Pool(pools[i].capacity,pools[i].prefab,transform);
				_poolDict.Add(pool);
			}
			instance = this;
		}


		/// <summary>
		/// Returns the first pool with a matching name, or null when none matches.
		/// </summary>
		public Pool GetPool(string name) {
			for (int i=0;i<_poolDict.Count;i++) {
				if (_poolDict[i].name == name) {
					return _poolDict[i];
				}
			}
			return null;
		}





	}
}

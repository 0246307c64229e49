/*
 * Creates copies of a prefab at a given position while the visibility callbacks allow it. Each
 * copy is pushed along this object's forward axis, and an optional sound plays through the
 * injected SoundManager.
 */
using UnityEngine;
using steal.levelmechanics;

using strange.extensions.mediation.impl;
using steal.audio;

public class Spawner : EventView {
	
	public GameObject prefab;
	public float forwardForce;
	public string OnSpawnSoundID;
	
	private Transform _transform;
	private bool _running = true;
	
	[Inject]
	public SoundManager soundMgr { get;set; }
	
	// Use this for initialization
	void Awake () {
		_transform = transform;
	}
	
	public GameObject Spawn(Vector3 pos) {
		GameObject go = null;
		if (_running && (prefab != null)) {
			go = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
			OnSpawn(go);
		}
		return go;
	}
	
	public void OnVisibleOn() {
		_running = true;
	}
	
	public void OnVisibleOff() {
		_running = false;
	}
	
	private void OnSpawn(GameObject spawnedObject) {
		Rigidbody r = spawnedObject.rigidbody;
		// Force and sound apply only when the copy has a Rigidbody; a copy without one is still
		// returned from Spawn.
		if (r != null) {
			r.AddForce(_transform.forward * forwardForce, ForceMode.Force);
			if (!string.IsNullOrEmpty(OnSpawnSoundID)) {
				soundMgr.SpawnSound(OnSpawnSoundID, r.transform.position);
			}
		}
	}
} // End of class Spawner

using UnityEngine;

public class ITweenPrewarmer : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		iTween.MoveTo(gameObject, transform.position+new Vector3(0, 0, 0), 3);
		Debug.Log("Itween warmup done");
	}
	
} // End of class ITweenPrewarmer

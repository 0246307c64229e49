using UnityEngine;

public class ITweenPrewarmer : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		iTween.MoveTo(gameObject, transform.position, 3);
		Debug.Log("Itween warmup done");
	}
	
} // End of class ITweenPrewarmer

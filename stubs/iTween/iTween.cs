// Small working replacement for iTween (MoveTo), written from the game's calls; no part of the game.
using UnityEngine;

/// <summary>Moves its object in a straight line to a position over a time (scaled seconds), then removes itself.</summary>
public class iTween : MonoBehaviour
{
	Vector3 _from, _to;
	float _time, _elapsed;

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		iTween tween = target.AddComponent<iTween>();
		tween._to = position;
		tween._time = time;
	}

	void Start() { _from = transform.position; }

	void Update()
	{
		_elapsed += Time.deltaTime;
		float t = _elapsed >= _time ? 1f : _elapsed / _time;
		transform.position = Vector3.Lerp(_from, _to, t);
		if (t >= 1f) Destroy(this);
	}
}

using UnityEngine;

/// <summary>
/// Fills a sprite's fillAmount from one value to another over real time, so it also runs while
/// the game is stopped by timeScale 0.
/// </summary>
public class SpriteFillTween : MonoBehaviour {
	private UISprite _sprite;
	private float _from;
	private float _to;
	private float _duration;
	private float _startTime;
	private System.Action<SpriteFillTween> _onFinished;

	/// <summary>
	/// Starts (or restarts) the tween on the sprite's object; onFinished gets the tween at the end.
	/// </summary>
	public static SpriteFillTween Begin(UISprite sprite, float from, float to, float duration, System.Action<SpriteFillTween> onFinished) {
		SpriteFillTween tween = sprite.GetComponent<SpriteFillTween>();
		if (tween == null) {
			tween = sprite.gameObject.AddComponent<SpriteFillTween>();
		}
		tween._sprite = sprite;
		tween._from = from;
		tween._to = to;
		tween._duration = duration;
		tween._onFinished = onFinished;
		tween._startTime = Time.realtimeSinceStartup;
		tween.enabled = true;
		sprite.fillAmount = from;
		return tween;
	}

	void Update() {
		float t = (_duration > 0) ? (Time.realtimeSinceStartup - _startTime) / _duration : 1f;
		_sprite.fillAmount = Mathf.Lerp(_from, _to, t);
		if (t >= 1f) {
			enabled = false;
			if (_onFinished != null) {
				_onFinished(this);
			}
		}
	}
}

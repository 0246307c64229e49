// Small working replacement for NGUI (EventDelegate, UITweener, TweenAlpha), written from the game's calls;
// no part of the game. Tweens run in real time (Time.realtimeSinceStartup), so they also run at timeScale 0.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback kept in a list (a tween's onFinished, a slider's onChange).</summary>
public class EventDelegate
{
	public delegate void Callback();
	readonly Callback _callback;

	public EventDelegate(Callback callback) { _callback = callback; }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		var d = new EventDelegate(callback);
		list.Add(d);
		return d;
	}

	/// <summary>Runs a copy of the list, so callbacks may clear it or add to it.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) if (d != null && d._callback != null) d._callback();
	}
}

/// <summary>
/// Samples a 0..1 factor from its start over `duration` seconds after `delay`; at the end it samples 1, disables
/// itself, then runs onFinished (whose delegates stay until cleared or the tween is destroyed).
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once }
	public enum Method { Linear, EaseInOut }

	public Style style = Style.Once;
	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float _startTime;

	/// <summary>Starts the clock again from now (the delay counts from here).</summary>
	protected void Restart() { _startTime = Time.realtimeSinceStartup; enabled = true; }

	/// <summary>Sets the tweened value for factor 0 (from) .. 1 (to).</summary>
	protected abstract void OnUpdate(float factor);

	void Update()
	{
		float elapsed = Time.realtimeSinceStartup - _startTime - delay;
		if (elapsed < 0f) return;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		OnUpdate(method == Method.EaseInOut ? t * t * (3f - 2f * t) : t);
		if (t < 1f) return;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}
}

/// <summary>Fades the UIPanel on its object from its alpha at Begin to the asked one.</summary>
public class TweenAlpha : UITweener
{
	float _from, _to;

	protected override void OnUpdate(float factor) { GetComponent<UIPanel>().alpha = _from + (_to - _from) * factor; }

	/// <summary>
	/// Fades `go` from its current alpha to `alpha` over `duration` real seconds, reusing the object's TweenAlpha
	/// (its onFinished list included). A duration &lt;= 0 sets the alpha at once and leaves the tween disabled.
	/// </summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null) tween = go.AddComponent<TweenAlpha>();
		UIPanel panel = go.GetComponent<UIPanel>();
		tween._from = panel.alpha;
		tween._to = alpha;
		tween.duration = duration;
		tween.Restart();
		if (duration <= 0f) { panel.alpha = alpha; tween.enabled = false; }
		return tween;
	}
}

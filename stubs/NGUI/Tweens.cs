// Small working replacement for NGUI (EventDelegate, UITweener, TweenAlpha), written from the game's calls;
// no part of the game. Tweens run in real time (Time.realtimeSinceStartup), so they also run at timeScale 0.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback kept in a list (a tween's onFinished, a slider's onChange).</summary>
public class EventDelegate
{
	public delegate void Callback();
	readonly Callback _callback;

	public EventDelegate(Callback callback) { _callback = callback; }

	public void Execute() { if (_callback != null) _callback(); }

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
		foreach (EventDelegate d in list.ToArray()) if (d != null) d.Execute();
	}
}

/// <summary>
/// Samples a 0..1 factor from its start over `duration` seconds after `delay`. Style.Once: at the end it samples
/// 1, disables itself, then runs onFinished (whose delegates stay until cleared or the tween is destroyed).
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }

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
		float t = duration > 0f ? elapsed / duration : 1f;
		if (style == Style.Loop) t -= MathF.Floor(t);
		else if (style == Style.PingPong) { t %= 2f; if (t > 1f) t = 2f - t; }
		else if (t >= 1f)
		{
			OnUpdate(Ease(1f));
			enabled = false;
			EventDelegate.Execute(onFinished);
			return;
		}
		OnUpdate(Ease(t));
	}

	float Ease(float t)
	{
		switch (method)
		{
			case Method.EaseIn: return t * t;
			case Method.EaseOut: return 1f - (1f - t) * (1f - t);
			case Method.EaseInOut: return t * t * (3f - 2f * t);
			case Method.BounceIn: return 1f - Bounce(1f - t);
			case Method.BounceOut: return Bounce(t);
			default: return t;
		}
	}

	/// <summary>Rises to 1 with three shrinking bounces.</summary>
	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}

/// <summary>Fades the UIPanel on its object (else its UIWidget) from `from` to `to`.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null) return panel.alpha;
			UIWidget widget = GetComponent<UIWidget>();
			return widget != null ? widget.alpha : 1f;
		}
		set
		{
			UIPanel panel = GetComponent<UIPanel>();
			UIWidget widget = GetComponent<UIWidget>();
			if (panel != null) panel.alpha = value;
			else if (widget != null) widget.alpha = value;
		}
	}

	protected override void OnUpdate(float factor) { value = from + (to - from) * factor; }

	/// <summary>
	/// Fades `go` from its current alpha to `alpha` over `duration` real seconds, reusing the object's TweenAlpha
	/// (its onFinished list included). A duration &lt;= 0 sets the alpha at once and leaves the tween disabled.
	/// </summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null) tween = go.AddComponent<TweenAlpha>();
		tween.from = tween.value;
		tween.to = alpha;
		tween.duration = duration;
		tween.Restart();
		if (duration <= 0f) { tween.value = alpha; tween.enabled = false; }
		return tween;
	}
}

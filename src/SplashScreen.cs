/*
 * Plays a one-time splash: two panels fade in and out in turn, then the background fades away. UI
 * camera input stays off until the sequence ends. The static _isFinished survives scene reloads,
 * so coming back to this scene skips the sequence. Each step starts the next one from its tween's
 * finish callback.
 */
using UnityEngine;
using System;

public class SplashScreen : MonoBehaviour {


	public UIPanel first;
	public UIPanel second;
	public UIPanel background;
	public UICamera uicam;

	private static bool _isFinished = false;

	void Awake()
	{
		if (!_isFinished)
		{
			InitializeSplashScreen();
		}
	}

	void Start()
	{
		if (!_isFinished)
		{
			// Total run time is about 6 s: a 0.5 s wait, then 2.5 s per panel (1 s in, 0.5 s hold,
			// 1 s out), then a 0.5 s background fade.
			Invoke("RunSplashScreen", 0.5f);
		}
	}

	void RunSplashScreen()
	{
		FadeInOutFirst(() => {
			FadeInOutSecond(() => {
				FadeOutBackground(() => {
					_isFinished = true;
					SetUICameraInput(true);
				});
			});
		});
	}
	
	void InitializeSplashScreen()
	{
		NGUITools.SetActive(first.gameObject, true);
		NGUITools.SetActive(second.gameObject, true);
		NGUITools.SetActive(background.gameObject, true);

		first.alpha = 0;
		second.alpha = 0;
		background.alpha = 1;

		if (uicam == null)
		{
			uicam = GetComponent<UICamera>();
		}
		SetUICameraInput(false);
	}

	void SetUICameraInput(bool acceptInput)
	{
		if (uicam != null)
		{
			uicam.useMouse = acceptInput;
			uicam.useTouch = acceptInput;
			uicam.useController = acceptInput;
			uicam.useKeyboard = acceptInput;
		}
	}

	void FadeInOutFirst(Action callback) 
	{
		float delay_between = 0.5f;
		FadePanel(first, () => {
			FadePanel(first, () => {
				if (callback != null)
				{	
					callback();
				}
					
			}, 0f, 1f, delay_between);
		}, 1f, 1f, 0f);
	}

	void FadeInOutSecond(Action callback) 
	{
		float delay_between = 0.5f;
		FadePanel(second, () => {
			FadePanel(second, () => {
				if (callback != null)
				{
					callback();
				}
					
			}, 0f, 1f, delay_between);
		}, 1f, 1f, 0f);
	}

	void FadeOutBackground(Action callback) 
	{
		FadePanel(background, () => {
			if (callback != null)
			{
				callback();
			}
		}, 0f, .5f, 0f);
	}

	void FadePanel(UIPanel panel, Action callback, float alpha, float fade_time = .5f, float delay = 0f)
	{
		var fadeAlpha = TweenAlpha.Begin(panel.gameObject, fade_time, alpha);
		fadeAlpha.delay = delay;
		fadeAlpha.method = UITweener.Method.EaseInOut;
		fadeAlpha.style = UITweener.Style.Once;
		
		// Clearing onFinished first means that a later fade which reuses this tweener does not run
		// this handler again.
		EventDelegate.Add(fadeAlpha.onFinished, () => {
			fadeAlpha.onFinished.Clear();

			if (callback != null)
			{
				callback();
			}
		});
	}
}

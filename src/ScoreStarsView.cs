/*
 * Fills score star sprites one at a time, each with its own particle effect and sound.
 * StartScoreStarSequence empties every star and waits startDelay seconds of real time.
 * StartStarTween then fills the first star. The finish callback of each tween, OnStarTweenFinish,
 * starts the next star until the awarded count is reached. Clear cancels a pending delay, destroys
 * the running tween and clears the particles.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using System.Collections;
using steal.audio;

public class ScoreStarsView : EventView {
	public UISprite[] scoreStars;
	public ParticleAnimator[] starParticleFx;
	public string[] soundFxIds;
	public float startDelay = 0.5f;
	public float scoreStarsTweenDuration = 0.25f;
	
	public SoundManager soundMgr { get; set; }
	
	private int _currentStar;
	private int _starsAwarded;
	private SpriteFillTween _activeTween;
	private float _startTime;
	private bool _started;

	/// <summary>
	/// Fills the first v stars and empties the rest. With three sprites, v = 2 gives fills of 1, 1,
	/// 0.
	/// </summary>
	public void SetScoreStars(int v) {
		for (int i = 0; i < scoreStars.Length; i++) {
			scoreStars[i].fillAmount = (i < v) ? 1 : 0;
		}
	}
	
	public void Clear() {
		// Also stops a star sequence still waiting out its start delay.
		StopAllCoroutines();
		if(_activeTween != null) {
			Destroy(_activeTween);
		}
		ClearParticles();
	}
	
	void ClearParticles() {
		for (int i = 0; i < starParticleFx.Length; i++) {
			starParticleFx[i].Clear();
		}
	}
	
	public void StartScoreStarSequence(int stars) {
		SetScoreStars(0);
		
		_starsAwarded = stars;
		_currentStar = 0;
		
		if(stars == 0) {
			return;
		}
		
		// The delay is counted in unscaled time, so it still elapses when Time.timeScale is zero.
		SafeInvoke(StartStarTween, startDelay, false);
	}

	void StartStarTween() {
		if(starParticleFx[_currentStar] != null) {
			starParticleFx[_currentStar].Play();
		}
		soundMgr.SpawnSound(soundFxIds[_currentStar], transform.position);
		_activeTween = SpriteFillTween.Begin(scoreStars[_currentStar], 0, 1, scoreStarsTweenDuration, OnStarTweenFinish);
	}
	
	/// <summary>
	/// With 3 stars awarded, finishing star 0 starts star 1 and finishing star 1 starts star 2.
	/// Finishing star 2 makes _currentStar 3, and the chain stops.
	/// </summary>
	void OnStarTweenFinish(SpriteFillTween tween) {
		_currentStar++;
		if(_currentStar < _starsAwarded) {
			if(starParticleFx[_currentStar] != null) {
				starParticleFx[_currentStar].Play();
			}
			soundMgr.SpawnSound(soundFxIds[_currentStar], transform.position);
			_activeTween = SpriteFillTween.Begin(scoreStars[_currentStar], 0, 1, scoreStarsTweenDuration, OnStarTweenFinish);	
		}	
	}

	public void SafeInvoke(System.Action act, float t, bool timeScaleDependant) {
			StartCoroutine(coInvoke(act, t, timeScaleDependant));
		}
		
		IEnumerator coInvoke(System.Action act, float t, bool timeScaleDependant) {
			// Polls realtimeSinceStartup each frame; the other branch uses WaitForSeconds, which
			// follows Time.timeScale.
			if(timeScaleDependant == false) {
				float start = Time.realtimeSinceStartup;
				while( Time.realtimeSinceStartup < start + t) {
					yield return null;
				}
				act();
			}
			else {
				yield return new WaitForSeconds(t);
				act();
			}
		}
}

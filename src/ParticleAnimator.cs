/*
 * Advances a ParticleSystem by hand each frame, using unscaled real time. Play resets the system
 * and arms Update. Update then simulates the time since the last frame. Clear stops the system and
 * disarms it.
 */
using UnityEngine;

public class ParticleAnimator : MonoBehaviour {
	private bool _isPlaying;
	private ParticleSystem particle;
	private double lastTime;
	
	void Awake() {
		particle = GetComponent<ParticleSystem>();
	}
	
	void Start() {
		lastTime = Time.realtimeSinceStartup;
	}
	
	void Update() {
		if(_isPlaying) {
			float timeDiff = Time.realtimeSinceStartup - (float)lastTime;
			float maxDiff = 0.05f;
			// Caps one step at 0.05 s, so a 2 s stall moves the effect on by only 0.05 s.
			if(timeDiff > maxDiff) {
				timeDiff = maxDiff;
			}
			particle.Simulate(timeDiff, true, false);
			lastTime = Time.realtimeSinceStartup;
		}
	}

	public void Clear() {
		particle.Clear(true);
		particle.Stop();
		_isPlaying = false;
	}
	
	public void Play() {
		particle.Clear(true);
		
		particle.time = 0;
		particle.enableEmission = true;
		particle.Play(true);
		_isPlaying = true;
		lastTime = Time.realtimeSinceStartup;
	}
}

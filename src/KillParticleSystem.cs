/*
 * Destroys its own GameObject once the attached particle system stops playing, once an optional
 * timeout passes, or whichever comes first; a missing particle system logs an error and turns off
 * only the stop check.
 */
using UnityEngine;

public class KillParticleSystem : MonoBehaviour
{
	public bool killParticleSystemAtEnd = true;
	public float killParticleSystemTimeout = 0;

	private bool _activated;
	private ParticleSystem _ps;
	private float _killTime = 0;

	void Start()
	{
		_activated = killParticleSystemAtEnd;
		_ps = GetComponent<ParticleSystem>();

		// A timeout of 0 or less leaves _killTime at 0, which Update reads as no timeout.
		if( killParticleSystemTimeout > 0f )
			_killTime = Time.time + killParticleSystemTimeout;

		if( _ps == null )
		{
			Debug.LogError( "KillParticleSystem script can't find the attached Particle System! Aborting..." );
			_activated = false;
		}
	}

	void Update()
	{
		// The timeout kills the object whether or not the end of playback does.
		if( (_activated && !_ps.isPlaying) || (_killTime > 0f && Time.time >= _killTime) )
			Object.DestroyImmediate( gameObject );
	}
}

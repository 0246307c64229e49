/*
 * Handles the look and sound of a projectile. It listens on the sibling ProjectileModel's
 * dispatcher: on Explode it detaches the trail, plays the explosion sound and spawns the explosion
 * prefab, and on Bounce it plays the bounce sound. It also listens on the injected level
 * dispatcher and destroys the projectile when the player restarts or a level starts, removing
 * those two listeners in OnDestroy.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using steal;
using steal.audio;
using steal.ammo.model;
using steal.game;

namespace steal.ammo.view
{
	public class ProjectileView : EventView
	{
		public GameObject trailFX;
		public GameObject explosionPrefab;
		public GameObject blastRadiusPrefab;
		public string OnExplosionSoundID;
		public string OnBounceSoundID;

		private ProjectileModel _model;
		GameObject _trailFX;
		[Inject("LevelDispatcher")]
		public strange.extensions.dispatcher.eventdispatcher.api.IEventDispatcher levelDispatcher { get; set; }
		[Inject] public SoundManager soundMgr { get; set; }
		private Transform _tr;


		////////////////////////////////////////////////////////////////////////////////////////////////////
		/// MonoBehaviour lifecycles
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region MonoBehaviour lifecycles
		void Start()
		{
			base.Start();
			_model = GetComponent<ProjectileModel>();

			// Both level events share one handler, so either one removes projectiles still in the
			// scene.
			levelDispatcher.AddListener( GameEvents.PlayerRestarted, OnPlayerRestart );
			levelDispatcher.AddListener( GameEvents.LevelStarted, OnPlayerRestart );
			// Without a ProjectileModel the object gets no explosion or bounce effects.
			if( _model != null )
			{
				_model.dispatcher.AddListener( ProjectileEvents.Explode, OnProjectileExploded );
				_model.dispatcher.AddListener( ProjectileEvents.Bounce, OnProjectileBounced );
			}
			if( trailFX != null )
			{
				// Parented so the trail follows the projectile until the explosion handler
				// detaches it.
				_trailFX = (GameObject)Instantiate( trailFX, gameObject.transform.position, gameObject.transform.rotation );
				_trailFX.transform.parent = gameObject.transform;
			}
			_tr = GetComponent<Transform>();

		}

		void OnDestroy()
		{
			levelDispatcher.RemoveListener( GameEvents.PlayerRestarted, OnPlayerRestart );
			levelDispatcher.RemoveListener( GameEvents.LevelStarted, OnPlayerRestart );
		}
		#endregion

		////////////////////////////////////////////////////////////////////////////////////////////////////

		void OnProjectileExploded()
		{
			if( _trailFX != null )
			{
				// detach the trail so that it keeps going for a bit after the explosion
				_trailFX.transform.parent = null;
			}
			// A null or empty id plays nothing, so the sound stays optional per prefab.
			if( !string.IsNullOrEmpty( OnExplosionSoundID) )
				soundMgr.SpawnSound( OnExplosionSoundID, _tr.position );
			
			if( explosionPrefab!=null  )
			{
				// explode
				Instantiate( explosionPrefab, gameObject.transform.position, gameObject.transform.rotation );
			}
		}
		
		
		void OnProjectileBounced()
		{
			if( !string.IsNullOrEmpty( OnBounceSoundID) )
				soundMgr.SpawnSound( OnBounceSoundID, _tr.position );
		}
		
		void OnPlayerRestart()
		{
			if( gameObject != null )
			{
				Destroy( gameObject );
			}
		}
	}
}

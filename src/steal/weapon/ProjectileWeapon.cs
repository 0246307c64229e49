/*
 * Fires a projectile prefab on request, waits out a cooldown between shots, refuses while time is
 * paused, and plays an optional shot sound through the injected SoundManager. Update keeps a
 * per-frame velocity estimate, and Shoot adds a share of the holder's horizontal speed to the
 * launch speed.
 */
using UnityEngine;
using steal.audio;

namespace steal.weapon 
{
	public class ProjectileWeapon : strange.extensions.mediation.impl.EventView
	{
		public WeaponProperties properties;
		
		public string weaponName
		{
			get { return gameObject.name; }
		}
		
		public string OnShootSoundID;
		
		[Inject]
		public SoundManager soundMgr {get; set;}
		
		[System.NonSerialized]
		public Transform firepoint;
		
		private Vector3 _velocity = Vector3.zero;
		private Vector3 _prevPosition = Vector3.zero;
		
		private float _nextFireTime;
		
		public float rechargeRate 
		{
			// Rises from 0 right after a shot: with freq 2, 0.5 s after firing (2 - 0.5) / 2 =
			// 0.75, so the rate is 0.25. It stays at 1 once the cooldown is over.
			get { return 1 - Mathf.Clamp01((_nextFireTime - Time.time) / properties.freq); }
		}


		void Start ()
		{
			base.Start();
			_prevPosition = transform.position;
			firepoint = transform;
		}
		
		void Update ()
		{
			// Velocity comes from the position change since the previous frame, so Start must seed
			// _prevPosition first.
			_velocity = (transform.position - _prevPosition) / Time.deltaTime;
			_prevPosition = transform.position;
		}
		
		public bool Shoot()
		{
			bool timeCheck = Time.time >= _nextFireTime;
			bool pauseCheck = Time.timeScale > 0;
			
			if(timeCheck && pauseCheck)
			{
				if(!string.IsNullOrEmpty(OnShootSoundID))
				{
					soundMgr.SpawnSound(OnShootSoundID, firepoint.position);
				}
				
				SpawnProjectile();
				// _nextFireTime starts at 0, so the first shot is allowed at once, and each later
				// one waits freq seconds.
				_nextFireTime = Time.time + properties.freq;
				
				return true;
			}
			return false;
		}
		
		private void SpawnProjectile()
		{
			// Tips forward upward by angle degrees around the local right axis.
			Vector3 spawnDirection 	= Quaternion.AngleAxis(properties.angle, -transform.right) * transform.forward;
			Vector3 spawnpointOffset = CalculateSpawnpointOffset();
			
			GameObject projectile = Instantiate(properties.projectilePrefab, transform.position + spawnpointOffset, properties.projectilePrefab.transform.rotation) as GameObject;

			// Only the size of x counts, so moving either way adds speed: an x of -4 with 0.75
			// adds 3.
			float playerVelMag = Mathf.Abs(_velocity.x * properties.playerSpeedPercentage);
			projectile.rigidbody.velocity = spawnDirection.normalized * (properties.projectileSpeed + playerVelMag);
			
			if(properties.useRandomAngularVelocity)
			{
				projectile.rigidbody.angularVelocity = Vector3.forward * Random.Range( properties.angularVelocityRandomMin, properties.angularVelocityRandomMax );
			}else
			{
				projectile.rigidbody.angularVelocity = Vector3.forward * properties.angularVelocity;
			}
		}
		
		private Vector3 CalculateSpawnpointOffset()
		{
			RaycastHit hit;
			Vector3 offset = Vector3.zero;
			
			// Offset stays zero, so the projectile spawns at this object's position, unless a
			// collider lies between it and firepoint; then it starts at the hit point.
			if( Physics.Linecast(transform.position, firepoint.position, out hit) )
			{
				offset = hit.point - transform.position;
			}
			
			return offset;
		}
	}
}

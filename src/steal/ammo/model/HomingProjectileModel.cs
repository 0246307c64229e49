/*
 * Runs a projectile that steers toward the nearest visible collider on the lock-on layers and
 * explodes on contact, after too many bounces, or when the inherited timeout runs out. Each frame
 * Update first lets the base class rotate and count down, then either bends the velocity toward
 * the locked target or searches for one. An explosion dispatches an event, damages colliders in
 * the blast radius that have a clear line on the Default layer, spawns children through the
 * spawner and destroys the object. The _exploded flag is shared with the base class, so whichever
 * Explode runs first makes the other do nothing.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using steal;
using steal.ammo.model;
using steal.game;

namespace steal.ammo.model
{
	public class HomingProjectileModel : ProjectileModel
	{
		/// <summary>
		/// Serves both as the search radius and as the distance at which a lock is dropped.
		/// </summary>
		public float seekAreaRadius = 1f;
		/// <summary>
		/// Turned into a Slerp fraction in UpdateVelocity, not an angle applied directly.
		/// </summary>
		public float rotationSpeed;
		public LayerMask lockOnLayers;
		/// <summary>
		/// Null means the projectile is still searching; SeekTarget sets it and UpdateVelocity
		/// clears it.
		/// </summary>
		Transform _target = null;


		////////////////////////////////////////////////////////////////////////////////////////////////////
		/// MonoBehaviour lifecycles
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region MonoBehaviour lifecycles
		void Start()
		{
			// ProjectileModel.Start is private, so this call binds past it, and the fields below
			// are set here instead.
			base.Start();
			_body = rigidbody;
			_prevPosition = _body.position;

			// Smallest half-extent of the world bounds: extents (0.5, 0.2, 0.3) give 0.2, and the
			// squared value is 0.04.
			_minimumExtent = Mathf.Min (
				Mathf.Min (collider.bounds.extents.x, collider.bounds.extents.y),
				collider.bounds.extents.z);
			_partitialExtent = _minimumExtent;
			_sqrMinimumExtent = _minimumExtent * _minimumExtent;
		}

		void FixedUpdate()
		{
		}

		public override void Update()
		{
			// This can explode and call Destroy, but Destroy takes effect only at the end of the
			// frame, so the steering below still runs this frame.
			base.Update();
			// Steering and searching take turns: once a lock is dropped, a new target can be found
			// on the next frame at the earliest.
			if( _target != null )
			{
				UpdateVelocity();
			}
			else
			{
				SeekTarget();
			}
		}

		public void OnCollisionEnter( Collision col )
		{
			// Moves this layer's bit to position 0 and tests it: for layer 9, bit 9 of the mask
			// decides.
			if( ((explodeOnTouchLayers >> col.gameObject.layer) & 1) == 1 )
			{
				Explode();
			}

			// A negative maxBounces turns the limit off; 0 explodes on the first collision (count
			// 1 > 0). A hit that passes both tests calls Explode twice, and the second call does
			// nothing. No Bounce event is dispatched here.
			if( maxBounces >= 0 )
			{
				_bounces++;
				if( _bounces > maxBounces )
				{
					Explode();
				}
			}
		}
		#endregion


		////////////////////////////////////////////////////////////////////////////////////////////////////
		/// Public
		////////////////////////////////////////////////////////////////////////////////////////////////////
		public void ExplodeNow()
		{
			Explode();
		}


		////////////////////////////////////////////////////////////////////////////////////////////////////
		/// Private
		////////////////////////////////////////////////////////////////////////////////////////////////////
		void Explode()
		{
			if( !_exploded )
			{
				_exploded = true;

				// Dispatched before damage and Destroy so listeners can still read the
				// projectile's position.
				dispatcher.Dispatch( ProjectileEvents.Explode );

				// handle damage
				DealDamage();

				// spawn child objects if we have any
				spawner.Spawn( transform );

				// kill the grenade
				Destroy( gameObject );
			}
		}

		void DontGoThroughThings()
		{
			// Cast rays from previous and next position
			Vector3 movementThisStep = _body.position - _prevPosition;
			float movementSqrMagnitude = movementThisStep.sqrMagnitude;
			LayerMask mask = damageLayers | explodeOnTouchLayers;

			// If the projectile has further to go than the thickness of the object
			// then we have to go through the more complicated movement calculations
			if(movementSqrMagnitude > _sqrMinimumExtent)
			{
				float movementMagnitude = Mathf.Sqrt(movementSqrMagnitude);
				RaycastHit hit;

				// Check for obstructions we might have missed
				if(Physics.Raycast(_prevPosition, movementThisStep, out hit, movementMagnitude, mask.value))
				{
					if(!hit.collider.isTrigger)
					{

						_body.position = hit.point - (movementThisStep / movementMagnitude) * _partitialExtent;

					}
				}
			}

				_prevPosition = _body.position;
		}

		void DealDamage()
		{
			// One DamageEvent object is passed to every listener hit.
			var damageEvent = new DamageEvent();
			damageEvent.amount = damage;
			damageEvent.type = damageType;
			damageEvent.damageRadius = blastRadius;
			damageEvent.point = transform.position;

			// Only colliders on the Default layer can block the blast from reaching a target.
			var layerMask = 1 << LayerMask.NameToLayer("Default");
			var targets = Physics.OverlapSphere(gameObject.transform.position, blastRadius, damageLayers);
			foreach( Collider col in targets )
			{
				RaycastHit hitInfo;
				hitInfo = new RaycastHit();
				// The line runs to the collider's transform position, not to its nearest surface
				// point.
				bool someHit = Physics.Linecast( transform.position, col.transform.position, out hitInfo, layerMask);
				if( !someHit )
				{
					GameEventListener listener = col.gameObject.GetComponent<GameEventListener>();
					if( listener != null )
					{
						listener.ProcessDamage( damageEvent );
					}
				}
			}
		}

		void UpdateVelocity()
		{
			// Once the target leaves the radius the lock is dropped, and this frame gets no
			// steering.
			if( (_target.position - transform.position).magnitude > seekAreaRadius )
			{
				_target = null;
			}
			else
			{
				Vector3 vel = rigidbody.velocity;

				// target
				var targetVelocity = _target.position - transform.position;
				// Clearing z keeps the pull inside the XY plane.
				targetVelocity.z = 0;

				var velocityMag = rigidbody.velocity.magnitude;
				// The third argument is a fraction: rotationSpeed 90 and deltaTime 0.02 give t ≈
				// 0.0314, about 3% of the way per frame. Normalising and multiplying by the old
				// speed changes only the direction.
				rigidbody.velocity = Vector3.Slerp( vel, targetVelocity, Mathf.Deg2Rad * (rotationSpeed * Time.deltaTime) ).normalized * (velocityMag);
			}
		}

		void SeekTarget()
		{
			// Get all colliders from all layers
			var targets = Physics.OverlapSphere(gameObject.transform.position, seekAreaRadius, lockOnLayers);
			// The 0 is never compared first: the first clear candidate is taken because _target is
			// null, and later ones must be closer by squared distance.
			float shortestDistance = 0f;
			// Lock-on layers are removed from the blockers, so a candidate cannot block the line
			// to itself.
			var layerMask = explodeOnTouchLayers & ~lockOnLayers;
			foreach( Collider col in targets )
			{
				// A blocked candidate leaves _target null, so the next candidate is still tried.
				if( _target == null || shortestDistance > (col.transform.position - transform.position).sqrMagnitude )
				{
					var someHit = Physics.Linecast( transform.position, col.transform.position, layerMask );
					if( !someHit )
					{
						_target = col.transform;
						shortestDistance = (col.transform.position - transform.position).sqrMagnitude;
					}
				}
			}
		}

		/// <summary>
		/// Editor preview of where the spawner will place children in the horizontal, vertical and
		/// star modes; every other mode shows the blast radius.
		/// </summary>
		void OnDrawGizmos()
		{
			Gizmos.color = Color.yellow;

			var startX = 0f;
			var thickness = 0.5f;
			if( spawner == null )
			{
				return;
			}
			switch( spawner.spawnDirectionMode )
			{
				case SpawnDirectionMode.SpreadEvenlyHorizontal:
					startX = -spawner.spawnObjects.Length / 2f + 0.5f;
					for( var i = 0; i < spawner.spawnObjects.Length; i++ )
					{
						var targetPos = new Vector3( transform.position.x + startX * spawner.spreadDistance, transform.position.y, transform.position.z );
						Gizmos.DrawWireSphere( targetPos, thickness );
						startX++;
					}
					break;
				case SpawnDirectionMode.SpreadEvenlyVertical:
					startX = -spawner.spawnObjects.Length / 2f + 0.5f;
					for( var i = 0; i < spawner.spawnObjects.Length; i++ )
					{
						var targetPos = new Vector3( spawner.spawnObjectOffset.x + transform.position.x, spawner.spawnObjectOffset.y + transform.position.y + startX * spawner.spreadDistance, spawner.spawnObjectOffset.z + transform.position.z );
						Gizmos.DrawWireSphere( targetPos, thickness );
						startX++;
					}
					break;
				case SpawnDirectionMode.Star:
					if( spawner.spawnObjects.Length <= 0 )
					{
						return;
					}
					float forceIncrement = 360 / spawner.spawnObjects.Length;
					float forceValue = 0f;
					for( int i = 0; i < spawner.spawnObjects.Length; i++ )
					{
						Vector3 directionForce = Quaternion.AngleAxis( forceValue, -transform.right ) * transform.forward;
						forceValue += forceIncrement;

						Gizmos.DrawWireSphere( transform.position + directionForce * spawner.spreadDistance, thickness );
					}
					break;
				default:
					Gizmos.DrawWireSphere( transform.position, blastRadius );
					break;
			}
		}
	}
}

/*
 * Runs a projectile's lifetime: it counts a timeout down each frame, counts collisions against a
 * bounce limit, and explodes on timeout, on touching an explode-on-touch layer, on passing the
 * bounce limit, or on ExplodeNow. An explosion dispatches Explode, damages colliders in the blast
 * radius that have a clear line, lets the optional spawner create child objects, then destroys the
 * object. A bounce that doesn't end the projectile dispatches Bounce instead. The protected fields
 * are shared with HomingProjectileModel.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using steal;
using steal.ammo.model;
using steal.game;

namespace steal.ammo.model
{
	public class ProjectileModel : EventView
	{
		/// <summary>
		/// Negative turns bounce counting off; 0 explodes on the first collision.
		/// </summary>
		public int maxBounces = 0;
		public bool rotateAccordingToDirection = false;

		public float blastRadius = 1f;
		public float damage = 100;
		/// <summary>
		/// Seconds, decremented in place, so at runtime this field holds the time remaining.
		/// </summary>
		public float timeout = 60f;
		public GrenadeChildSpawner spawner;
		public DamageType damageType = DamageType.Explosion;
		public LayerMask damageLayers;
		public LayerMask explodeOnTouchLayers;

		protected Rigidbody _body;
		protected Vector3 _prevPosition;
		protected float _minimumExtent;
		protected float _partitialExtent;
		protected float _sqrMinimumExtent;
		/// <summary>
		/// Keeps the explosion work to one run, since Destroy waits until the end of the frame
		/// while Update and collisions can still call Explode.
		/// </summary>
		protected bool _exploded = false;
		protected int _bounces = 0;


		////////////////////////////////////////////////////////////////////////////////////////////////////
		/// MonoBehaviour lifecycles
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region MonoBehaviour lifecycles
		void Start()
		{
			base.Start();
			_body = rigidbody;
			_prevPosition = _body.position;

			// Smallest half-extent of the collider's world bounds: extents (1, 0.25, 0.5) give
			// 0.25, squared 0.0625.
			_minimumExtent = Mathf.Min (
				Mathf.Min (collider.bounds.extents.x, collider.bounds.extents.y),
				collider.bounds.extents.z);
			_partitialExtent = _minimumExtent;
			_sqrMinimumExtent = _minimumExtent * _minimumExtent;
		}

		public virtual void Update()
		{
			if( rotateAccordingToDirection )
			{
				// Turn object around to follow current trajectory direction
				transform.rotation = Quaternion.LookRotation( rigidbody.velocity );
			}

			// update timeout
			timeout -= Time.deltaTime;
			// Still true on later frames before the object is gone, so Explode relies on _exploded
			// to do nothing the second time.
			if( timeout <= 0f )
			{
				Explode();
			}
		}

		public void OnCollisionEnter( Collision col )
		{
			// Shifts the mask so this layer's bit lands at position 0: layer 8 tests bit 8.
			if( ((explodeOnTouchLayers >> col.gameObject.layer) & 1) == 1 )
			{
				Explode();
			}

			// A collision that both touches an explode layer and passes the limit calls Explode
			// twice; the _exploded check skips the Bounce dispatch after an explosion.
			if( maxBounces >= 0 )
			{
				_bounces++;
				if( _bounces > maxBounces )
				{
					Explode();
				}
				else if( !_exploded )
				{
					// if we are still alive and bouncing, dispatch bounce signal
					dispatcher.Dispatch( ProjectileEvents.Bounce );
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

				// Listeners get this before damage and Destroy, while the object and its position
				// still exist.
				dispatcher.Dispatch( ProjectileEvents.Explode );

				// handle damage
				DealDamage();

				// spawn child objects if we have any
				if( spawner != null )
				{
					spawner.Spawn( transform );
				}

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
			// The same event object goes to every listener in range.
			var damageEvent = new DamageEvent();
			damageEvent.amount = damage;
			damageEvent.type = damageType;
			damageEvent.damageRadius = blastRadius;
			damageEvent.point = transform.position;

			// Only Default-layer colliders between the blast and a target stop its damage.
			var layerMask = 1 << LayerMask.NameToLayer("Default");
			var targets = Physics.OverlapSphere(gameObject.transform.position, blastRadius, damageLayers);
			foreach( Collider col in targets )
			{
				RaycastHit hitInfo;
				hitInfo = new RaycastHit();
				// Aimed at the collider's transform position, so a target counts as hidden when
				// that point is blocked.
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

		void OnDrawGizmos()
		{
			Gizmos.color = Color.yellow;

			var startX = 0f;
			var thickness = 0.5f;
			if( spawner == null )
			{
				return;
			}
			// Uses the same offset formulas as GrenadeChildSpawner: 4 children with spreadDistance
			// 2 in horizontal mode are drawn at x offsets -3, -1, 1 and 3.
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
					// Equal steps around the axis opposite right, starting from forward: 4
					// children give 0, 90, 180 and 270 degrees.
					float forceIncrement = 360f / spawner.spawnObjects.Length;
					float forceValue = 0f;
					for( int i = 0; i < spawner.spawnObjects.Length; i++ )
					{
						Vector3 directionForce = Quaternion.AngleAxis( forceValue, -transform.right ) * transform.forward;
						forceValue += forceIncrement;

						Gizmos.DrawWireSphere( transform.position + directionForce * spawner.spreadDistance, thickness );
					}
					break;
				// Modes without a preview, such as SpreadDown and SpreadToSides, draw the blast
				// radius instead.
				default:
					Gizmos.DrawWireSphere( transform.position, blastRadius );
					break;
			}
		}
	}
}

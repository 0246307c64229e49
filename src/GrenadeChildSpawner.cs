using UnityEngine;

/// <summary>
/// Holds the prefabs a projectile releases when it explodes, and lays them out in one of several
/// patterns around its transform.
/// </summary>
[System.Serializable]
public class GrenadeChildSpawner
{
	public GameObject[] spawnObjects;
	public float spreadDistance = 1f;
	public SpawnDirectionMode spawnDirectionMode;

	public Vector3 spawnObjectOffset;

	// only used for star mode
	public float spawnObjectForce = 10f;

	public Vector3 spawnObjectRotation;

	public void Spawn( Transform transform )
	{
		// With no prototypes nothing is spawned, which also keeps the Star division by the array
		// length from running on zero.
		if( spawnObjects.Length <= 0 )
		{
			return;
		}

		// Rotation
		Quaternion spawnRotation;
		// A zero Euler vector is the marker for inheriting the projectile's own rotation, so an
		// explicit rotation of exactly zero can't be chosen.
		if( spawnObjectRotation != Vector3.zero )
		{
			spawnRotation = Quaternion.Euler( spawnObjectRotation );
		}
		else
		{
			spawnRotation = transform.rotation;
		}

		switch( spawnDirectionMode )
		{
			case SpawnDirectionMode.SpreadDown:
				SpreadDown( transform, spawnRotation );
				break;
			case SpawnDirectionMode.SpreadToSides:
				SpreadToSides( transform, spawnRotation );
				break;
			case SpawnDirectionMode.Star:
				Star( transform, spawnRotation );
				break;
			case SpawnDirectionMode.SpreadEvenlyHorizontal:
				SpreadHorizontal( transform, spawnRotation );
				break;
			case SpawnDirectionMode.SpreadEvenlyVertical:
				SpreadVertical( transform, spawnRotation );
				break;
		}
	}

	public void SetMode( SpawnDirectionMode newMode )
	{
		spawnDirectionMode = newMode;
	}

	void SpreadDown( Transform transform, Quaternion rot )
	{
		// Float division keeps the offsets centred: 3 prototypes give -1, 0, 1, and 4 give -1.5 to 1.5.
		float xforce = -spawnObjects.Length / 2f + 0.5f;

		// instantiate, AddForce then move on to the next prototype
		for( var i = 0; i < spawnObjects.Length; i++ )
		{
			GameObject go = Object.Instantiate( spawnObjects[i], transform.position, rot ) as GameObject;
			// Each child is pushed down with a sideways component of one unit per index, so index
			// order decides left to right. The prototype needs a rigidbody.
			go.rigidbody.AddForce( new Vector3( xforce, -10f, 0f ) * 5f );
			xforce++;
		}
	}

	void SpreadToSides( Transform transform, Quaternion rot )
	{
		// Same centred offset as SpreadDown.
		float xforce = -spawnObjects.Length / 2f + 0.5f;

		// instantiate, AddForce then move on to the next prototype
		for( var i = 0; i < spawnObjects.Length; i++ )
		{
			GameObject go = Object.Instantiate( spawnObjects[i], transform.position, rot ) as GameObject;
			// Gravity is switched off so the children travel purely sideways.
			go.rigidbody.useGravity = false;
			go.rigidbody.AddForce( new Vector3( xforce, 0f, 0f ) * 10f );
			xforce++;
		}
	}

	void Star( Transform transform, Quaternion rot )
	{
		// Float division, so 7 prototypes give 51.43 degrees and the gaps are even. A zero length
		// would divide by zero here, but Spawn has already returned by then.
		float forceIncrement = 360f / spawnObjects.Length;
		float forceValue = 0f;
		Vector3[] positions = new Vector3[spawnObjects.Length];
		for( int i = 0; i < spawnObjects.Length; i++ )
		{
			// Directions rotate about the projectile's negative right axis, starting from its
			// forward, so the star lies in the projectile's up/forward plane.
			Vector3 directionForce = Quaternion.AngleAxis( forceValue, -transform.right ) * transform.forward;
			forceValue += forceIncrement;

			RaycastHit hit;
			if( Physics.Linecast( transform.position, transform.position + directionForce * spreadDistance, out hit ) )
			{
				// When a wall sits inside spreadDistance, the child is pulled back from the hit
				// point by its collider's half height so it doesn't spawn inside the wall.
				positions[i] = hit.point - spawnObjects[i].collider.bounds.extents.y * directionForce;
			}
			else
			{
				positions[i] = transform.position + directionForce * spreadDistance;
			}
		}
		// The angle is reset so the second pass gives each child the same direction its position
		// was computed with.
		forceValue = 0f;
		for( var i = 0; i < spawnObjects.Length; i++ )
		{
			Vector3 directionForce = Quaternion.AngleAxis( forceValue, -transform.right ) * transform.forward;
			GameObject go = Object.Instantiate( spawnObjects[i], positions[i], rot ) as GameObject;
			go.rigidbody.AddForce( directionForce * spawnObjectForce );
			forceValue += forceIncrement;
		}
	}

	void SpreadHorizontal( Transform transform, Quaternion rot )
	{
		// Float division here, so offsets stay centred: 3 prototypes give -1, 0, 1.
		float startPosX = -spawnObjects.Length / 2f + 0.5f;
		var useSpawnObject = new bool[spawnObjects.Length];
		// Only the Default layer blocks a slot, so other colliders don't stop a spawn.
		var layerMask = 1 << LayerMask.NameToLayer( "Default" );

		// do some Linecasts
		for( var i = 0; i < spawnObjects.Length; i++ )
		{
			// The probe target is the spawn point itself.
			var targetPos = new Vector3( transform.position.x + startPosX * spreadDistance, transform.position.y, transform.position.z );

			// don't spawn if the grenade will be inside a wall
			useSpawnObject[i] = !Physics.Linecast( transform.position, targetPos, layerMask );

			startPosX++;
		}

		// The offset is reset so placement walks the same slots the linecasts checked.
		startPosX = -spawnObjects.Length / 2f + 0.5f;
		for( var i = 0; i < spawnObjects.Length; i++ )
		{
			if( useSpawnObject[i] )
			{
				// The instance is created at the centre and then moved, so its rigidbody never
				// starts at the offset point.
				GameObject go = Object.Instantiate( spawnObjects[i], transform.position, rot ) as GameObject;
				go.transform.position = new Vector3( transform.position.x + startPosX * spreadDistance, transform.position.y, transform.position.z );
			}
			startPosX++;
		}
	}

	void SpreadVertical( Transform transform, Quaternion rot )
	{
		// Slots run along world Y, centred like the horizontal case, and the whole column is
		// shifted by spawnObjectOffset.
		float startPosX = -spawnObjects.Length / 2f + 0.5f;
		var useSpawnObject = new bool[spawnObjects.Length];
		var layerMask = 1 << LayerMask.NameToLayer( "Default" );

		for( var i = 0; i < spawnObjects.Length; i++ )
		{
			// As in the horizontal case, the probe point is exactly the spawn point.
			var targetPos = new Vector3( spawnObjectOffset.x + transform.position.x, spawnObjectOffset.y + transform.position.y + startPosX * spreadDistance, spawnObjectOffset.z + transform.position.z );

			// don't spawn if the grenade will be inside a wall
			useSpawnObject[i] = !Physics.Linecast( transform.position, targetPos, layerMask );

			startPosX++;
		}

		startPosX = -spawnObjects.Length / 2f + 0.5f;
		for( var i = 0; i < spawnObjects.Length; i++ )
		{
			if( useSpawnObject[i] )
			{
				GameObject go = Object.Instantiate( spawnObjects[i], transform.position, rot ) as GameObject;
				go.transform.position = new Vector3( spawnObjectOffset.x + transform.position.x, spawnObjectOffset.y + transform.position.y + startPosX * spreadDistance, spawnObjectOffset.z + transform.position.z );
			}
			startPosX++;
		}
	}
}

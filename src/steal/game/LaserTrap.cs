/*
 * Draws a laser beam each frame from this object along its forward axis. The beam bends at
 * reflective layers and sends damage to a listener on a damageable layer. Update rebuilds the
 * point list through the recursive CastBeam, then writes the origin and those points into the
 * LineRenderer. SetLaserState switches between drawing and hiding the beam.
 */
using UnityEngine;
using System.Collections.Generic;

namespace steal.game
{
	public class LaserTrap : strange.extensions.mediation.impl.EventView
	{
		private LineRenderer _lineRender;

		public Material beamMaterial;
		public float beamWidth = 0.1f;
		/// <summary>
		/// Counts raycasts, not extra bounces: 1 casts once, so the line has at most two vertices.
		/// </summary>
		public int maxReflection = 1;

		public Color startColor;
		public Color endColor;

		public LayerMask reflectLayer;
		public LayerMask damageLayer;

		private bool _isActive = true;
		private Transform _tr;
		private LayerMask _layer;
		
		private List<Vector3> _points = new List<Vector3>();
		
		private void Awake()
		{
			_lineRender = gameObject.AddComponent<LineRenderer>();
			
			_lineRender.material = beamMaterial;
			_lineRender.useWorldSpace = true;
			_lineRender.SetWidth(beamWidth, beamWidth);
			_lineRender.SetColors(startColor, endColor);
			_tr = transform;
			// The combined mask stops each raycast at the first object on either layer set.
			// CastBeam then tells the two sets apart by layer bit.
			_layer = reflectLayer | damageLayer;
		}

		private void Start()
		{
			base.Start();
		}

		private void Update()
		{
			if (_isActive)
			{
				_points.Clear();
				CastBeam(_tr.position, _tr.forward, maxReflection, _points);

				_lineRender.SetVertexCount(1 + _points.Count);
				_lineRender.SetPosition(0, _tr.position);
				for (int i = 0; i < _points.Count; i++)
				{
					_lineRender.SetPosition(i + 1, _points[i]);
				}
			}
			else
			{
				_lineRender.SetVertexCount(0);
			}
		}

		public void SetLaserState(bool active)
		{
			_isActive = active;
		}

		private void CastBeam(Vector3 origin, Vector3 direction, int reflectionCount, List<Vector3> outpoints)
		{
			RaycastHit hit;
			if(reflectionCount > 0 && Physics.Raycast(origin, direction, out hit, 100.0f, _layer))
			{
				// Turns the layer index into a one-bit mask to test against damageLayer; layer 8
				// gives 256.
				int hitObjLayer = 1 << hit.collider.gameObject.layer;
				
				// Check for damage layers
				if((hitObjLayer & damageLayer.value) != 0)
				{
					// Hit a damageable layer!
					// Call damage function on the game listener
					GameEventListener listener = hit.collider.gameObject.GetComponent<GameEventListener>();
					if(listener != null)
					{
                        DamageEvent dmgEvt = new DamageEvent(DamageType.Explosion, 10.0f, 0.1f, hit.point);
						listener.ProcessDamage(dmgEvt);
						// Returning before the hit point is added ends the drawn line at the last
						// cast's origin and stops any further reflection.
						return;
					}
				}
				
				outpoints.Add(hit.point);
				// Reflects the incoming segment about the surface normal, and the recursion
				// carries one fewer remaining cast.
				Vector3 newdir = Vector3.Reflect(hit.point-origin, hit.normal);
				CastBeam(hit.point, newdir, reflectionCount-1, outpoints);
			}
		}
	}
}

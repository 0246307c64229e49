/*
 * Serializable tuning values for ProjectileWeapon: cooldown in seconds, launch speed and angle,
 * fixed or random spin, the projectile prefab, and the share of holder speed added.
 */
using UnityEngine;

namespace steal.weapon 
{
	[System.Serializable]
	public class WeaponProperties
	{
		public float freq 					= 1;
		public float projectileSpeed 		= 1;
		
		public float angle 					= 45;
		public float angularVelocity 		= 4;
		
		public bool useRandomAngularVelocity = false;
		
		public float angularVelocityRandomMin	= 0;
		public float angularVelocityRandomMax	= 0;
		
		public GameObject projectilePrefab;
		
		public float playerSpeedPercentage = 0.75f;
		
		public string weaponMeshName = "grenade";
	}
}

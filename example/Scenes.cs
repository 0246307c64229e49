// The host's scenes, built in code as the scene files would hold them. No part of the game.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Registers every scene the game loads and the prefabs/resources they use.</summary>
	public static void Register()
	{
		LayerMask.AddLayer(Build.PlayerLayer, "Player");
		LayerMask.AddLayer(Build.EnemyLayer, "Enemy");
		LayerMask.AddLayer(Build.ProjectileLayer, "Projectile");
		RegisterMenus();
		RegisterLevels();
	}
}

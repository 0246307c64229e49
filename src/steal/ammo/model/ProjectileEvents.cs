namespace steal.ammo.model
{
	/// <summary>
	/// Events a projectile sends on its own dispatcher.
	/// </summary>
	public enum ProjectileEvents
	{
		Explode,
		Bounce
	}
}

/// <summary>
/// How a grenade spreads the children it spawns.
/// </summary>
public enum SpawnDirectionMode {
	SpreadDown,
	SpreadToSides,
	Star,
	SpreadEvenlyHorizontal,
	SpreadEvenlyVertical
}

// Which side a Destroyable or weapon fights for: the player and support units are Good, enemies Bad.
public enum Side
{
	Good,
	Bad,
	Neutral
}

// What the crosshair points at (Crosshair.State).
public enum CrosshairState
{
	Normal,
	Pick,
	Target,
	TargetEnemy,
	TargetGood
}

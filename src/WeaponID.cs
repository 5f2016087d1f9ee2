// The player's weapons (WeaponConfig.WConfig.ID); PowerManager parses the names of the "weapon" column of its balance data.
// After the mech, the other special calls: Artillery, Drone and Chopper as the older WeaponConfig.Weapons names them
// (CallChopper's event is "Event:Drone"; the chopper is the gunship), Support, SupportJeep and God after their calls,
// Zeppelin after the ZepllinController its airstrike drops from.
public enum WeaponID
{
	None,
	Shotgun,
	Sniper,
	Sniper2,
	Laser,
	Missle,
	HommingMissles,
	BrustMissles,
	Mech,
	Artillery,
	Drone,
	Chopper,
	Support,
	SupportJeep,
	God,
	Zeppelin
}

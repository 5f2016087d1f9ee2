// The player's weapons (WeaponConfig.WConfig.ID); PowerManager parses the names of the "weapon" column of its balance data.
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
	Mech
}

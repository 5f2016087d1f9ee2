/*
 * Serializable data pairing a stage number with a gem amount and an array of WeaponID values.
 */
using System;

[Serializable]
public class StageReward {
	public int Stage;
	public int GemsReward;
	public WeaponID[] Rewards;
}

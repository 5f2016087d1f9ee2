/*
 * Holds a player's primary and secondary weapon lists, a current index into each, and the rules
 * that decide which weapons may be equipped. Awake caches the parent Player, and MakeCurrent
 * registers this config on that player and then runs the optional power adjustment. The static
 * instance reads back whatever config is currently assigned on Player.Instance. Lookups scan
 * primaries before secondaries, and the switch methods step an index forward, passing over weapons
 * that CanEquip rejects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class WeaponConfig : MonoBehaviour
{
	public enum Weapons
	{
		None = -1,
		Shotgun,
		MachineGun,
		Sniper,
		Grenade,
		Laser,
		Missles,
		Bot,
		Drone,
		DualGrenades,
		BrustMissles,
		Artillery,
		Chopper
	}

	public enum WeaponConfigSets
	{
		Robots,
		RobotsMultiplayer
	}

	[Serializable]
	public class WConfig
	{
		public string Name;

		public WeaponID ID;

		[TypeHint(typeof(Texture2D))]
		public ResourceLink Icon;

		public HoldAttackScript Weapon;

		[FormerlySerializedAs("MinRank")]
		public int MinStage;

		public string GUISprite;

		public Crosshair Crosshair;

		public bool inDemo;

		public string GetLocalizedName()
		{
			// Uses the localized reward key when the ID has one and otherwise falls back to the
			// plain Name field.
			if (WeaponConfig.WeaponRewardNames.ContainsKey(ID))
			{
				return Localization.Get(WeaponConfig.WeaponRewardNames[ID]);
			}
			return Name;
		}
	}

	public static readonly Dictionary<WeaponID, string> WeaponRewardNames = new Dictionary<WeaponID, string>
	{
		{
	WeaponID.Sniper,
	"BonusReward_Reward2"
},
		{
	WeaponID.Missle,
	"BonusReward_Reward1"
},
		{
	WeaponID.HommingMissles,
	"BonusReward_Reward3"
},
		{
	WeaponID.BrustMissles,
	"BonusReward_Reward4"
}
	};

	public int FirstIndex;

	public int SecondIndex;

	public WConfig[] Firsts;

	public WConfig[] Secondaries;

	public PowerWeaponConfigAdjustment powerAdjustment;

	private Player player;

	/// <summary>
	/// Resolved through Player.Instance on each access rather than stored, so it follows whichever
	/// config that player currently holds.
	/// </summary>
	public static WeaponConfig instance { get { return Player.Instance.weaponConfig; } }

	public void Awake()
	{
		// MakeCurrent relies on this cached player, so calling it before Awake has run would hit a
		// null reference.
		player = GetComponentInParent<Player>();
	}

	public void MakeCurrent()
	{
		player.weaponConfig = this;
		UpdateWeapons();
	}

	public void UpdateWeapons()
	{
		if (powerAdjustment)
		{
			powerAdjustment.AdjustWeapons();
		}
	}

	public WConfig FindWeaponByID(WeaponID weapon)
	{
		// Primaries are searched first, so an ID present in both lists returns the primary entry;
		// null means no match.
		for (int i = 0; i < Firsts.Length; i++)
		{
			if (Firsts[i].ID == weapon)
			{
				return Firsts[i];
			}
		}
		for (int j = 0; j < Secondaries.Length; j++)
		{
			if (Secondaries[j].ID == weapon)
			{
				return Secondaries[j];
			}
		}
		return null;
	}

	public WConfig FindWeaponByName(string name)
	{
		for (int i = 0; i < Firsts.Length; i++)
		{
			if (Firsts[i].Name == name)
			{
				return Firsts[i];
			}
		}
		for (int j = 0; j < Secondaries.Length; j++)
		{
			if (Secondaries[j].Name == name)
			{
				return Secondaries[j];
			}
		}
		return null;
	}

	public int PrimaryWeaponsCountCanEquip()
	{
		int num = 0;
		WConfig[] firsts = Firsts;
		foreach (WConfig weapon in firsts)
		{
			if (CanEquip(weapon))
			{
				num++;
			}
		}
		return num;
	}

	public int SecondaryWeaponsCountCanEquip()
	{
		int num = 0;
		WConfig[] secondaries = Secondaries;
		foreach (WConfig weapon in secondaries)
		{
			if (CanEquip(weapon))
			{
				num++;
			}
		}
		return num;
	}

	public void ResetCooldowns()
	{
		// Every primary attack is made ready to shoot, while every secondary attack is set unable
		// to shoot.
		WConfig[] firsts = Firsts;
		foreach (WConfig wConfig in firsts)
		{
			AttackScript[] attacks = wConfig.Weapon.Attacks;
			foreach (AttackScript attackScript in attacks)
			{
				attackScript.canShoot = true;
			}
		}
		WConfig[] secondaries = Secondaries;
		foreach (WConfig wConfig2 in secondaries)
		{
			AttackScript[] attacks2 = wConfig2.Weapon.Attacks;
			foreach (AttackScript attackScript2 in attacks2)
			{
				attackScript2.canShoot = false;
			}
		}
	}

	public WConfig First()
	{
		// Neither indexer is bounds-checked, so FirstIndex and SecondIndex must stay within their
		// arrays.
		return Firsts[FirstIndex];
	}

	public WConfig Secondary()
	{
		return Secondaries[SecondIndex];
	}

	public bool CanEquip(WConfig weapon)
	{
		// A stage number of -5 lets every weapon pass; otherwise the demo restriction is checked
		// before the stage requirement.
		if (GameManager.Instance.StageNumber == -5)
		{
			return true;
		}
		if (GameManager.Instance.Demo && !weapon.inDemo)
		{
			return false;
		}
		return User.Current.Stage >= weapon.MinStage;
	}

	public WConfig SwitchFirst()
	{
		bool demo = GameManager.Instance.Demo;
		int num = FirstIndex;
		// Steps forward with wraparound until an equippable weapon is found, so the loop ends
		// within one full cycle. For example, with three weapons, FirstIndex 1 and weapons 2 and 0
		// locked, it visits 2, then 0, then 1, and returns 1 if that one can be equipped. If the
		// cycle returns to a start that is also locked, the weapon with the lowest MinStage is
		// chosen instead. The comparison is strict, so ties keep the current weapon or the
		// earliest index.
		while (true)
		{
			FirstIndex++;
			if (FirstIndex >= Firsts.Length)
			{
				FirstIndex = 0;
			}
			if (num == FirstIndex && !CanEquip(Firsts[FirstIndex]))
			{
				int num2 = Firsts[num].MinStage;
				for (int i = 0; i < Firsts.Length; i++)
				{
					if (Firsts[i].MinStage < num2)
					{
						num = i;
						num2 = Firsts[i].MinStage;
					}
				}
				FirstIndex = num;
				return Firsts[FirstIndex];
			}
			if (CanEquip(Firsts[FirstIndex]))
			{
				break;
			}
		}
		return Firsts[FirstIndex];
	}

	public WConfig SwitchSecond()
	{
		int num = SecondIndex;
		// Same cycling and lowest-MinStage fallback as SwitchFirst, applied to the secondary list.
		while (true)
		{
			SecondIndex++;
			if (SecondIndex >= Secondaries.Length)
			{
				SecondIndex = 0;
			}
			if (num == SecondIndex && !CanEquip(Secondaries[SecondIndex]))
			{
				int num2 = Secondaries[num].MinStage;
				for (int i = 0; i < Secondaries.Length; i++)
				{
					if (Secondaries[i].MinStage < num2)
					{
						num = i;
						num2 = Secondaries[i].MinStage;
					}
				}
				SecondIndex = num;
				return Secondaries[SecondIndex];
			}
			if (CanEquip(Secondaries[SecondIndex]))
			{
				break;
			}
		}
		return Secondaries[SecondIndex];
	}
}

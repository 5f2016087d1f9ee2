/*
 * Writes per-weapon damage from the power tables into the attacks of every primary and secondary
 * weapon in the assigned config, splitting each weapon's damage evenly across its attacks. Without
 * a config nothing happens, and entries with no table data keep their current damage.
 */
using UnityEngine;

public class PowerWeaponConfigAdjustment : MonoBehaviour
{
    public GameID gameID;
    public WeaponConfig weaponConfig;

    public void AdjustWeapons()
    {
        if (!weaponConfig)
        {
            return;
        }

        foreach (var first in weaponConfig.Firsts)
        {
            WeaponData data = PowerManager.GetWeaponData(gameID, first.ID);

            // In VR mode the sniper uses the Sniper2 row when one exists; otherwise it keeps the
            // regular Sniper data.
            if (first.ID == WeaponID.Sniper && GameModeManager.Mode == GameModeManager.GameMode.VR)
            {
                var data2 = PowerManager.GetWeaponData(gameID, WeaponID.Sniper2);
                if (data2 != null)
                {
                    data = data2;
                }
            }

            if (data != null)
            {
                foreach (var a in first.Weapon.Attacks)
                {
                    if (a.weapon)
                    {
                        // Damage 30 over 3 attacks sets 10 on each. An attack without a weapon is
                        // logged and skipped, but it still counts in the divisor.
                        a.weapon.Damage = data.damage / first.Weapon.Attacks.Length;
                    }
                    else
                    {
                        Debug.LogError("Weapon does not exists for data change " + a.name);
                    }
                }
            }
        }

        // Secondaries get the same even split, with no VR substitution.
        foreach (var secondary in weaponConfig.Secondaries)
        {
            WeaponData data = PowerManager.GetWeaponData(gameID, secondary.ID);

            if(data != null)
            {
                foreach (var a in secondary.Weapon.Attacks)
                {
                    if (a.weapon)
                    {
                        a.weapon.Damage = data.damage / secondary.Weapon.Attacks.Length;
                    }
                    else
                    {
                        Debug.LogError("Weapon does not exists for data change " + a.name);
                    }
                }
            }
        }
    }

}

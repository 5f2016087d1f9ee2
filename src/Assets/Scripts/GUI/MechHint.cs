/*
 * On Awake looks up the Mech weapon configuration and logs an error.
 */
using UnityEngine;

public class MechHint : MonoBehaviour 
{
    public void Awake()
    {
        WeaponConfig.WConfig conf = WeaponConfig.instance.FindWeaponByID(WeaponID.Mech);
        Debug.LogError("Commented.");
    }
}

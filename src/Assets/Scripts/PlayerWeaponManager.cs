/*
 * Selects the weapon configuration for the current stage's weapon set and makes it current, using
 * the VR variant of the robot campaign set on glasses. It runs on every stage start and also once
 * in Start if a stage already exists. Only the object that is Player.Instance then re-equips its
 * first weapon, clears its secondary and resets cooldowns.
 */
using UnityEngine;
using System.Linq;

public class PlayerWeaponManager : MonoBehaviour
{ 
    public WeaponConfig RobotCampaign;
    public WeaponConfig RobotCampaignVR;

    public WeaponConfig RobotsMultiplayer;
    
    private Player player;
     
    private void Awake()
    {
        player = GetComponent<Player>();
    }

    void Start ()
    {
        // The campaign set is made current first, so a stage whose weapon set matches no case
        // keeps it.
        RobotCampaign.MakeCurrent();
        GameManager.OnStageStart += SetWeapons;
        if (Stage.Current != null)
        {
            SetWeapons();
        }
    }

    public void OnDestroy()
    {
        GameManager.OnStageStart -= this.SetWeapons;
    }

    public void SetWeapons()
    {
        switch (Stage.Current.WeaponSet)
        {
            case WeaponConfig.WeaponConfigSets.Robots:
                if (GameManager.isGlasses)
                {
                    RobotCampaignVR.MakeCurrent();
                }
                else
                {
                    RobotCampaign.MakeCurrent();
                }
                break;
            case WeaponConfig.WeaponConfigSets.RobotsMultiplayer:
                RobotsMultiplayer.MakeCurrent();
                break;
        }

        // The config switch above runs for every instance, while only the main player gets its
        // loadout reset.
        if ((Player.Instance.gameObject != gameObject) ) return;

        player.weaponConfig.FirstIndex  = 0;
        player.weaponConfig.SecondIndex = 0;
        player.EquipWeapon(player.weaponConfig.First());
        player.EquipSecondary(null);
        player.weaponConfig.ResetCooldowns();
        
    }

}

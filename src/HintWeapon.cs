/*
 * Switches the player to hinted weapons once a battle starts. If Once is set, this happens only
 * the first time the stage is played, tracked by a per-stage PlayerPrefs flag. The secondary
 * weapon is equipped as soon as the battle starts. The primary weapon, the sound and the button
 * highlight follow after Delay.
 */
using UnityEngine;

public class HintWeapon : MonoBehaviour
{

    public WeaponID WeaponType;
    public WeaponID SecondaryType;
    public bool Once = false;
    public AudioClip Sound;

    public float Delay = 1;

    bool IsSwitching;

    public void Awake()
    {
        // Without Once the hint always runs. With Once it runs only while the stage's flag is
        // still 0, and the flag is set to 1 right away.
        IsSwitching = !Once;
        if (!IsSwitching)
        {
            IsSwitching = PlayerPrefs.GetInt("Stage-" +
                GameManager.Instance.StageNumber.ToString() 
                + "-WeaponHint", 0) == 0;
        }
        
        if (IsSwitching)
        {
            PlayerPrefs.SetInt("Stage-" + GameManager.Instance.StageNumber.ToString() + "-WeaponHint", 1);
            GameManager.OnBattleStart += OnBattleStart;
        }

    }

    public void OnDestroy()
    {
        // The component only subscribed to the static OnBattleStart event when IsSwitching was
        // true, so it unsubscribes under the same condition.
        if (IsSwitching)
        {
            GameManager.OnBattleStart -= OnBattleStart;
        }
    }

    public void OnBattleStart()
    {
        Extender.DelayAction(this, Delay, SwitchWeaponsToHinted);

        if (SecondaryType != WeaponID.None)
        {
            var target = WeaponConfig.instance.FindWeaponByID(SecondaryType);
            if (target != null)
            {
                Player.Instance.EquipSecondary(target, false);
            }
            else
            {
                Debug.LogError("Secondary Weapon: '" + SecondaryType.ToString() + "' Not found.");
            }
        }
    }

    public void SwitchWeaponsToHinted()
    {
        if (Sound)
        {
            Extender.Play(Sound);
        }

        // With no primary weapon chosen, the secondary slot is cleared instead.
        if (WeaponType != WeaponID.None)
        {
            var target = WeaponConfig.instance.FindWeaponByID(WeaponType);
            if (target != null)
            {
                Player.Instance.EquipWeapon(target, false);
            }
            else
            {
                Debug.LogError("First Weapon: '" + WeaponType.ToString() + "' Not found.");
            }
        }
        else
        {
            Player.Instance.EquipSecondary(null, false);
        }

        GameGUI.Instance.LightButtons(1f);
    }
}

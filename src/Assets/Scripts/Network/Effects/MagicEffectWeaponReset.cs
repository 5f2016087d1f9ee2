/*
 * A magic effect that clears other players' magic meters on the server and, on clients, takes the
 * local player's weapon away and gives them a shotgun. ServerSide sets NetworkmagicFiller to 0 for
 * every player in NetworkPlayer.players except the caster. ClientSide runs the reset on every
 * client except the caster's, and on the caster's too when only one player is in the game. A break
 * particle plays only when the local player's current weapon matches a breakEffects entry.
 * ShowEvent is called with Target.All in every case.
 */
using UnityEngine;

public class MagicEffectWeaponReset : MagicEffect
{
    public ScreenEffect screenEffect;
    public BreakEffect[] breakEffects;

    public override void ServerSide(Player user, Vector3 position, Vector3 direction, GameObject target)
    {
        base.ServerSide(user, position, direction, target);

        foreach (var player in NetworkPlayer.players)
        {
            // The caster is matched by GameObject, so only the caster keeps their meter.
            if (player.gameObject != user.gameObject)
                player.NetworkmagicFiller = 0;
        }
    }

    public override void ClientSide(Player user, Vector3 position, Vector3 direction, GameObject target)
    {
        // Alone in the game, the caster still sees the reset; otherwise the caster's own client
        // skips it.
        if (user != Player.Instance || NetworkGame.playersCount == 1)
        {
            GameObject uiParticle = null;

            foreach (var breakEffect in breakEffects)
            {
                // The first entry whose weapon matches the current one wins. Weapons with no entry
                // leave uiParticle null.
                if (breakEffect.weapon == Player.Instance.firstConfig.ID)
                {
                    uiParticle = breakEffect.uiParticle;
                    break;
                }
            }

            Player.Instance.ResetEffect();
            MultiplayerGUI.instance.MagicBreak();
            Player.Instance.StopRestoreWeapon();
            Player.Instance.EquipWeapon(WeaponID.Shotgun, true);
            // Unlisted weapons are still swapped for the shotgun, but without the weapon-break
            // burst or screen particle.
            if (uiParticle != null)
            {
                MultiplayerGUI.instance.WeaponBreak();
                screenEffect.Particle = uiParticle;
                screenEffect.Show(GameManager.Instance.mainCamera, new Vector3(0.8f, 0.5f, 0f));
            }
        }
        ShowEvent(user, null, MagicEffect.Target.All);
    }

    /// <summary>
    /// Serializable so the weapon-to-particle pairs can be filled in the Inspector.
    /// </summary>
    [System.Serializable]
    public class BreakEffect
    {
        public WeaponID weapon;
        public GameObject uiParticle;
    }
}

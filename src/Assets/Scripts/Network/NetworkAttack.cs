/*
 * Sends the local player's shots over the network. Awake subscribes OnShoot to every AttackScript
 * on this object and finds the owning Player among its parents. OnShoot acts only in a network
 * game and only for the local player's shots. On a non-host client it sets weapon.Damage to 0
 * before sending the fire message.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetworkAttack : MonoBehaviour
{
    AttackScript[] attacks;
    Player player;

    public void Awake()
    {
        attacks = GetComponents<AttackScript>();

        foreach (AttackScript attack in attacks)
            attack.shotEvent += OnShoot;

        player = GetComponentInParent<Player>();
    }

    public void OnShoot(AttackScript atk, Weapon weapon, Transform transformTarget, Vector3 target, Vector3 direction)
    {
        if (!NetworkGame.instance) return;

        if (Player.Instance != player) return;

        if (!NetworkGame.IsHost)
            weapon.Damage = 0;

        NetworkPlayer.Instance.SendFireMessage(atk, GetEnemy(transformTarget), atk.origin.position, target, direction);
    }

    public NetworkIdentity GetEnemy(Transform enemy)
    {
        // A shot that hit nothing sends a null enemy.
        if (!enemy) return null;

        var destroyable = Destroyable.GetDestroyable(enemy.gameObject);

        // A hit on any part of a Destroyable reports that Destroyable's NetworkIdentity; otherwise
        // the hit object's own identity is used.
        if (destroyable)
            return destroyable.GetComponent<NetworkIdentity>();

        return enemy.GetComponent<NetworkIdentity>();
    }
}

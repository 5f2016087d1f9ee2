/*
 * Mirrors an enemy's health and death from the server to clients. On the server, OnStartServer
 * hooks the Destroyable's hit and death events. OnHit and OnDeath then copy its HP into the HP
 * sync var and send RpcHit or RpcDeath, which pure clients apply to their own Destroyable.
 * OnSerialize and OnDeserialize carry HP under dirty bit 1, and the static constructor registers
 * the RPC invokers under fixed hashes. On clients, OnStartClient reparents the enemy under the
 * current stage and registers it with the chapter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkEnemy : NetworkBehaviour
{
    Destroyable dest;
    [SyncVar]
    public float HP;
    public float NetworkHP
    {
        get
        {
            return HP;
        }
        [param: In]
        set
        {
            // Stores the value in HP and marks dirty bit 1U, the same bit OnSerialize tests.
            base.SetSyncVar<float>(value, ref HP, 1U);
        }
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
        // Setting parent keeps the world transform, so the local values are saved and put back to
        // keep the placement relative to the stage.
        Vector3 lscale = transform.localScale;
        Vector3 lposition = transform.localPosition;
        Quaternion lrot = transform.localRotation;
        transform.parent = Stage.Current.transform;
        transform.localScale = lscale;
        transform.localPosition = lposition;
        transform.localRotation = lrot;
        // A host already tracks the enemy, so only pure clients add it to the chapter.
        if (!isServer)
            Chapter.Current.AddEnemy(dest as Enemy);
    }
    public void Awake () {
        dest = GetComponent<Destroyable>();
    }
    public override void OnStartServer()
    {
        base.OnStartServer();
        // Seeds the sync var so clients start with the server's health.
        NetworkHP = dest.HP;
        dest.HitEvent += OnHit;
        dest.DeathEvent += OnDeath;
    }
    public void SyncTriggerAttack(Transform target, int type)
    {
        if (!(NetworkGame.instance) || 1 == 1)
            return;
        RpcSyncTriggerAttackClient(target.gameObject, type);
    }
    [ClientRpc]
    public void RpcSyncTriggerAttackClient(GameObject target, int type)
    {
        if (isServer)
            return;
        Creature creature = GetComponent<Creature>();
        creature.StartCoroutine(attack(target, type));
    }
    /// <summary>
    /// type is 1-based: type 1 plays creature.attack[0].
    /// </summary>
    IEnumerator attack(GameObject target, int type)
    {
        if ((!transform) || !this)
            yield break;
        Creature creature = GetComponent<Creature>();
        AttackScript atck = creature.attack[type - 1];
        AttackScriptAnimated atkAnim = atck as AttackScriptAnimated;
        if (atkAnim)
        {
            atkAnim.canShoot = true;
            atkAnim.trigger = false;
            // An index of 2 fires the animator trigger "Attack2", and the loop below then waits
            // until atkAnim.trigger becomes true, which is set outside this coroutine.
            if (atkAnim.AnimationIndex >= 0)
            {
                creature.animator.SetTrigger("Attack" + atkAnim.AnimationIndex);
            }
            else
            {
                // Without an animation, one frame passes and the flag is set here, so the wait
                // loop falls straight through.
                yield return null;
                atkAnim.trigger = true;
            }
            while (!atkAnim.trigger)
                yield return null;
            // The target may have been destroyed during the wait.
            if (!target) yield break;
            creature.StartCoroutine(atkAnim.Attack(target.transform));
        }
        else
            creature.StartCoroutine(creature.attack[type - 1].Attack(target.transform));
    }

    public void OnDeath(Weapon w, Collision c)
    {
        // Only a weapon with an Owner whose owner has a NetworkPlayer earns the magic, kill and
        // score reward.
        if (w && w.GetComponent<Owner>())
        {
            Owner o = w.GetComponent<Owner>();
            if (o.owner)
            {
                NetworkPlayer player = o.owner.GetComponent<NetworkPlayer>();
                if (player)
                {
                    player.IncreaseMagicFiller(0.1f);
                    player.AddKills(KillScore.GetScore(gameObject));
                    player.Killed(GetComponent<Creature>(), KillScore.GetScore(gameObject));
                }
            }
        }
        // Syncs the final HP so the sync var agrees with the death sent next.
        NetworkHP = dest.HP;

        CallRpcDeath();
        (Stage.Current as StageMultiplayer).SpawnBox(transform.position);

    }
    [ClientRpc]
    public void RpcDeath()
    {
        // On a host the server has already run the death, so killing again is skipped; RpcHit
        // skips for the same reason.
        if (isServer)
            return;
        dest.Kill();
    }
    [ClientRpc]
    public void RpcHit(float hp)
    {
        if (isServer)
            return;
        dest.HP = hp;
    }
    public void OnHit(Weapon w, Collision c)
    {
        NetworkHP = dest.HP;
        // Health goes out both through the sync var and through this RPC, which pure clients apply
        // directly.
        CallRpcHit(HP);
    }
    private static int kRpcRpcSyncTriggerAttackClient;

    /// <summary>
    /// Reads arguments in the order the sender wrote them: the target object, then the attack type
    /// as a packed uint.
    /// </summary>
    protected static void InvokeRpcRpcSyncTriggerAttackClient(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncTriggerAttackClient called on server.");
            return;
        }
        (obj as NetworkEnemy).RpcSyncTriggerAttackClient(reader.ReadGameObject(), (int)reader.ReadPackedUInt32());
    }

    private void UNetVersion()
    {
    }

    private static int kRpcRpcDeath;

    protected static void InvokeRpcRpcDeath(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDeath called on server.");
            return;
        }
        (obj as NetworkEnemy).RpcDeath();
    }

    private static int kRpcRpcHit;

    protected static void InvokeRpcRpcHit(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcHit called on server.");
            return;
        }
        (obj as NetworkEnemy).RpcHit(reader.ReadSingle());
    }

    public void CallRpcDeath()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDeath called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        // The header, RPC hash and netId precede any arguments, and RpcDeath has none.
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDeath);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcDeath");
    }
    public void CallRpcHit(float hp)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcHit called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcHit);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // The float is the only argument, and InvokeRpcRpcHit reads it back with ReadSingle.
        writer.Write(hp);
        SendRPCInternal(writer, 0, "RpcHit");
    }

    static NetworkEnemy()
    {
        // Each hash links the RPC id written by the senders to the invoker registered here, so the
        // two must match.
        kRpcRpcSyncTriggerAttackClient = 1364139040;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkEnemy), kRpcRpcSyncTriggerAttackClient, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSyncTriggerAttackClient));
        kRpcRpcDeath = -537693404;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkEnemy), kRpcRpcDeath, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDeath));
        kRpcRpcHit = -974856125;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkEnemy), kRpcRpcHit, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcHit));
        NetworkCRC.RegisterBehaviour("NetworkEnemy", 0);
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // forceAll sends the whole state, here only HP, with no dirty mask.
        if (forceAll)
        {
            writer.Write(HP);
            return true;
        }
        bool flag = false;
        if ((this.syncVarDirtyBits & 1U) != 0U)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(this.syncVarDirtyBits);
                flag = true;
            }
            writer.Write(HP);
        }
        // With nothing dirty, a mask without bit 1 is still written so OnDeserialize always has
        // one to read, and false tells UNET nothing changed.
        if (!flag)
        {
            writer.WritePackedUInt32(this.syncVarDirtyBits);
        }
        return flag;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        // Mirrors OnSerialize: the initial state is a bare float, while later updates carry a
        // packed mask followed by HP only when bit 1 is set, for example mask 1 and then the new
        // HP.
        if (initialState)
        {
            HP = reader.ReadSingle();
            return;
        }
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0)
        {
            HP = reader.ReadSingle();
        }
    }
}

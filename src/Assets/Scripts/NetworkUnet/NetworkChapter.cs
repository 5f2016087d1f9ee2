/*
 * Relays enemy spawns from the server to clients through a UNET sync event. The server calls
 * CallEventSpawn with the enemy's identity. On each client, InvokeSyncEventEventSpawn raises
 * EventSpawn, and its OnSpawnClient handler adds that enemy to the local Chapter. The static
 * constructor registers the invoker under the same hash the sender writes.
 */
using UnityEngine.Networking;
using UnityEngine;

public class NetworkChapter : NetworkBehaviour {
    Chapter chapter;
    public delegate void SpawnEvent(NetworkIdentity enemy);
    [SyncEvent]
    public event SpawnEvent EventSpawn;
    void Awake()
    {
        chapter = GetComponent<Chapter>();
        // Only client instances subscribe, so a server that is not also a client never adds
        // enemies through this path.
        if (isClient)
        {
            EventSpawn += OnSpawnClient;
        }
    }

    public void OnSpawnServer(GameObject obj)
    {
    }
    public void OnSpawnClient(NetworkIdentity enemy)
    {
        chapter.AddEnemy(enemy.gameObject.GetComponent<Enemy>());
    }

    private void UNetVersion()
    {

    }

    private static int kEventEventSpawn;

    protected static void InvokeSyncEventEventSpawn(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Event EventSpawn called on server.");
            return;
        }
        // With no subscribers, the identity is left unread and nothing happens.
        if ((obj as NetworkChapter).EventSpawn == null)
        {
            return;
        }
        (obj as NetworkChapter).EventSpawn(reader.ReadNetworkIdentity());
    }
    public void CallEventSpawn(NetworkIdentity enemy)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Event EventSpawn called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        // The header, event hash and netId come before the argument, and the invoker reads only
        // the identity.
        writer.Write((short)0);
        writer.Write((short)7);
        writer.WritePackedUInt32((uint)kEventEventSpawn);
        writer.Write(base.GetComponent<NetworkIdentity>().netId);
        writer.Write(enemy);
        base.SendEventInternal(writer, 0, "EventSpawn");
    }
    static NetworkChapter()
    {
        // Senders and the registered invoker find the event by this value, so every peer must use
        // the same one.
        kEventEventSpawn = 1880238556;
        NetworkBehaviour.RegisterEventDelegate(typeof(NetworkChapter), kEventEventSpawn, new NetworkBehaviour.CmdDelegate(InvokeSyncEventEventSpawn));
        NetworkCRC.RegisterBehaviour("NetworkChapter", 0);
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool syncVarDirty = false;
        return syncVarDirty;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}

/*
 * Runs a LAN multiplayer session on UnityEngine.Networking, where peers find each other by
 * broadcast discovery and then either join a server or become the host. StartMultiplayer starts
 * the CreateGame coroutine, which listens for broadcasts and tries each advertised server in turn.
 * If no server is found or none accepts, it calls CreateServer and then InitializeServer to
 * broadcast and start a host. As host, the server keeps the joined connections in players and
 * relays each FireMessage from one client to the others through SendToAll. The static flags IsHost
 * and GameStarted are shared with other code and decide reconnect and player-replacement
 * behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Networking.Types;


public partial class FireMessage : MessageBase
{
    public NetworkIdentity owner;
    public WeaponAttackID weaponAttackID;
    public NetworkIdentity targetID;

    public FireMessage() {

    }

    /// <summary>
    /// Writes owner, the two ints of weaponAttackID, the target, then three Vector3s in a fixed
    /// order; Deserialize must read the same types in the same order or every later field is
    /// misread.
    /// </summary>
    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(owner);
        writer.Write(weaponAttackID.id);
        writer.Write(weaponAttackID.subID);
        writer.Write(targetID);
        writer.Write(position);
        writer.Write(targetPoint);
        writer.Write(direction);
    }

    public override void Deserialize(NetworkReader reader)
    {
        owner = reader.ReadNetworkIdentity();
        // C# evaluates arguments left to right, so the first ReadInt32 becomes id and the second
        // subID, matching the write order.
        weaponAttackID = new WeaponAttackID(reader.ReadInt32(), reader.ReadInt32());
        targetID = reader.ReadNetworkIdentity();
        position = reader.ReadVector3();
        targetPoint = reader.ReadVector3();
        direction = reader.ReadVector3();
    }
}

/// <summary>
/// Has no wire format of its own; FireMessage writes and reads its two ints one after the other.
/// </summary>
public struct WeaponAttackID
{
    public int id;
    public int subID;

    public WeaponAttackID(int id, int subid)
    {
        this.id = id;
        this.subID = subid;
    }
}

public class NetworkGame : NetworkManager
{
    /// <summary>
    /// Sent as extra data with a client's add-player request; the server reads the id in
    /// OnServerAddPlayer to find an existing NetworkPlayer to give back to that connection.
    /// </summary>
    public class IDMessage : MessageBase
    {
        public uint id;

        public IDMessage(uint id) {
            this.id = id;
        }

        /// <summary>
        /// ReadMessage&lt;T&gt; needs T to have a parameterless constructor, so the server can
        /// build the message before Deserialize fills it.
        /// </summary>
        public IDMessage()
        {
        }

        public override void Serialize(NetworkWriter writer)
        {
            // The packed form must be read back with ReadPackedUInt32; a plain ReadUInt32 would
            // misread the bytes.
            writer.WritePackedUInt32(id);
        }

        public override void Deserialize(NetworkReader reader)
        {
            id = reader.ReadPackedUInt32();
        }
    }

    /// <summary>
    /// Set true only in InitializeServer and set false by StartMultiplayer and CreateGame.
    /// </summary>
    public static bool IsHost = false;
    public bool connected = false;
    /// <summary>
    /// Server-side recipients for SendToAll; connections are added when a player is attached and
    /// removed on player removal or disconnect.
    /// </summary>
    public List<NetworkConnection> players = new List<NetworkConnection>();
    public static int playersCount = 0;
    /// <summary>
    /// Reset in Awake; once true, clients send their old player's id when they add a player, the
    /// server keeps player objects on disconnect, and CreateGame moves to its reconnect loop.
    /// </summary>
    public static bool GameStarted = false;
    public static int TargetKills;

    /// <summary>
    /// Random number, nickname and random number joined together, used as discovery data; it gets
    /// an "S" prefix when this peer broadcasts as a server.
    /// </summary>
    private string myData = null;

    /// <summary>
    /// Makes a second ConnectToGame call wait until the first one clears the flag.
    /// </summary>
    private bool isConnecting;

    public static NetworkGame instance;

    public void Start()
    {

    }

    public void Awake()
    {
        // Spawn and RegisterPrefab check this static to decide whether to act.
        instance = this;
        GameStarted = false;

    }

    public void StartMultiplayer() {
        // NetworkManager.singleton must point here before any client or host is started.
        singleton = this;
        NetworkGame.IsHost = false;
        Debug.Log("Start Multiplayer");
        StartCoroutine(CreateGame());
    }


    public void HideGUI() {
        GetComponent<NetworkManagerHUD>().showGUI = false;
    }

    public void StopMultiplayer()
    {
        Debug.Log("Stop Multiplayer");
        // Discovery is stopped first, then server and client, then the static server and
        // client-scene state is cleared; destroying the object also stops its coroutines, such as
        // CreateGame.
        DestoryDiscovery();
        StopServer();
        this.StopClient();
        ResetNetwork();
        players.Clear();
        Destroy(gameObject);
    }

    /// <summary>
    /// NetworkServer and ClientScene keep static state, so without this, handlers, spawners and
    /// objects would carry over into the next StartHost.
    /// </summary>
    public void ResetNetwork() {
        NetworkServer.Reset();
        NetworkServer.ClearHandlers();
        NetworkServer.ClearSpawners();
        NetworkServer.ClearLocalObjects();
        NetworkServer.DisconnectAll();
        NetworkServer.ResetConnectionStats();
        ClientScene.DestroyAllClientObjects();
    }

    /// <summary>
    /// Deserializes each raw NetworkMessage into a new T and passes it, with the sender's
    /// connection, to the callback.
    /// </summary>
    public void RegisterHandler<T>(KMsgType msg, Action<NetworkConnection, T> callback) where T : MessageBase, new() {
        NetworkServer.RegisterHandler((short)msg, ((NetworkMessage networkMessage) => {
            var obj = networkMessage.ReadMessage<T>();
            callback(networkMessage.conn, obj);
        }));
    }

    public void InitializeServer() {
        Debug.Log("InitializeServer");
        NetworkGame.IsHost = true;
        // StopHost clears any earlier host before StartHost. CreateServer's ResetNetwork clears
        // the server handlers, so Fire must be registered here, after it.
        StopHost();
        this.StartHost();

        // Packets
        RegisterHandler<FireMessage>(KMsgType.Fire, OnFirePacket);
    }

    public override void OnClientSceneChanged(NetworkConnection conn)
    {
        Debug.Log("OnClientSceneChanged");
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        Debug.Log("OnClientConnect");
        // Only a connection that is not ready asks for a player. After the game has started, the
        // request carries the local NetworkPlayer's netId, so the server can reattach that object
        // instead of spawning a new one.
        if (!conn.isReady) {
             if (GameStarted)
                ClientScene.AddPlayer(conn, 0, new IDMessage((uint)NetworkPlayer.Instance.netId.Value));
             else
                ClientScene.AddPlayer(conn, 0, null);
        }
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
    {
        DebugEx.Log("OnServerAddPlayer",playerControllerId);
        // If a NetworkPlayer's netId matches the sent id, that object is bound to the new
        // connection. With no match or no data, the base class spawns the default player prefab.
        if (extraMessageReader != null) {
             var id = extraMessageReader.ReadMessage<IDMessage>();
             var player = NetworkPlayer.players.Find((np) => np.netId.Value == id.id);
             if (player != null) {
                 Debug.Log("Replacing Player");
                 players.Add(conn);
                 NetworkServer.AddPlayerForConnection(conn, player.gameObject, playerControllerId);
                 return;
             }
        }
        base.OnServerAddPlayer(conn, playerControllerId, extraMessageReader);
        players.Add(conn);
    }
    /// <summary>
    /// Same bookkeeping as the overload above, for requests that carry no extra data.
    /// </summary>
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        DebugEx.Log("OnServerAddPlayer2", playerControllerId);
        base.OnServerAddPlayer(conn, playerControllerId);
        players.Add(conn);
    }

    public override void OnServerRemovePlayer(NetworkConnection conn, PlayerController player) {
        Debug.Log("OnServerRemovePlayer");
        base.OnServerRemovePlayer(conn, player);
        players.Remove(conn);
    }

    /// <summary>
    /// Before the game starts, the base class destroys the connection's player objects. After it
    /// starts, they are kept so a reconnecting client can reclaim them through OnServerAddPlayer.
    /// </summary>
    public override void OnServerDisconnect(NetworkConnection conn) {
        Debug.Log("OnServerDisconnect");
        if (!GameStarted)
            base.OnServerDisconnect(conn);
        players.Remove(conn);
    }

    /// <summary>
    /// Sends msg to every non-null connection in players, skipping exclude when one is given.
    /// </summary>
    public void SendToAll(KMsgType type, MessageBase msg, NetworkConnection exclude = null)
    {
        if (exclude == null) {
            foreach (var player in players)
            {
                if (player != null) {
                    player.Send((short)type, msg);
                }
            }
        }
        else { 
            foreach (var player in players)
            {
                if (player != null && player != exclude)
                {
                    player.Send((short)type, msg);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when instance is null or destroyed, so calls made outside a session have no
    /// effect.
    /// </summary>
    internal static void Spawn(GameObject obj)
    {
        if (NetworkGame.instance) {
            NetworkServer.Spawn(obj);
        }
    }

    internal static void RegisterPrefab(GameObject obj)
    {
        if (NetworkGame.instance) {
            ClientScene.RegisterPrefab(obj);
        }
    }

    /// <summary>
    /// Relays a client's shot to every other player and skips the sender.
    /// </summary>
    public void OnFirePacket(NetworkConnection client, FireMessage fire)
    {
        SendToAll(KMsgType.Fire, fire, client);
    }
    /// <summary>
    /// Waits while isConnecting is held, then connects to ip on networkPort and polls every 0.1 s.
    /// It gives up after 21 polls, about 2.1 s, and clears isConnecting only when the attempt
    /// fails.
    /// </summary>
    public IEnumerator ConnectToGame(string ip)
    {
        while (isConnecting)
        {
            yield return null;
        }
        isConnecting = true;

        if (this.client == null)
        {
            this.StartClient();
        }

        client.Connect(ip, networkPort);
        int tries = 0;
        while (!this.client.isConnected)
        {
            yield return new WaitForSeconds(0.1f);
            tries++;
            if (tries > 20) break;
        }

        if (!this.client.isConnected) isConnecting = false;

        yield break;
    }

    public void Host()
    {
        // The random numbers around the nickname make it unlikely that two peers with the same
        // nickname send the same data.
        myData = "S" + UnityEngine.Random.Range(0, int.MaxValue).ToString() + User.Current.Nickname + UnityEngine.Random.Range(0, int.MaxValue).ToString();
        TorderioDiscovery serverDiscovery = CreateServer(myData);
        InitializeServer();
    }

    public void DestoryDiscovery()
    {
        // If no discovery component is attached, nothing is stopped or destroyed.
        if (this.gameObject.GetComponent<TorderioDiscovery>())
        {
            this.gameObject.GetComponent<TorderioDiscovery>().StopBroadcast();
            Destroy(this.gameObject.GetComponent<TorderioDiscovery>());
        }

    }
    public IEnumerator CreateGame()
    {
        myData = UnityEngine.Random.Range(0, int.MaxValue).ToString() + User.Current.Nickname + UnityEngine.Random.Range(0, int.MaxValue).ToString();
        DestoryDiscovery();
        TorderioDiscovery clientDiscovery = this.gameObject.AddComponent<TorderioDiscovery>();
        clientDiscovery.myID = myData;
        // Discovery uses networkPort + 100, for example 7877 when networkPort is 7777;
        // CreateServer uses the same offset so client and server discovery meet.
        clientDiscovery.broadcastPort = networkPort + 100;
        clientDiscovery.Initialize();
        clientDiscovery.broadcastData = myData;
        clientDiscovery.StartAsClient();
        NetworkGame.IsHost = false;
        Debug.Log("Discovering...");
        string connectedServer = string.Empty;
        // A random 1 to 2 s wait lets broadcasts arrive first and spreads out peers started
        // together, so two of them are less likely to both find nothing and both host.
        yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 2f));

        // Loops until a joined server reports GameStarted. A non-host checks the discovered
        // servers on each pass; a host only waits 0.1 s per pass, because IsHost stays true after
        // InitializeServer.
        while (!connected)
        {
            if (!NetworkGame.IsHost)
            {
                yield return new WaitForSeconds(0.05f);
                bool createGame = true;
                List<string> servers = clientDiscovery.GetServers();
                if (servers.Count == 0)
                {
                    Debug.Log("No Broadcasts, Hosting...");
                }
                else
                {
                    foreach (string server in servers)
                    {
                        Debug.Log("Connecting to server:" + server);
                        // Any earlier client is stopped so each server is tried with a fresh
                        // client at networkAddress.
                        if (this.client != null) this.StopClient();
                        this.networkAddress = server;
                        this.StartClient();
                        connectedServer = server;
                        int tries = 0;
                        while (!this.client.isConnected)
                        {
                            yield return new WaitForSeconds(0.1f);
                            tries++;
                            // Gives up after 21 polls of 0.1 s, but only when no Stage is current;
                            // while a Stage exists it keeps waiting.
                            if (tries > 20 && !Stage.Current) break;
                        }

                        if (!this.client.isConnected)
                        {
                            Debug.Log("Couldn't connect");
                            this.client.Disconnect();
                            continue;
                        }

                        DebugEx.Log("Connected to ", server);

                        createGame = false;

                        
                        // Waits one frame at a time until GameStarted or the connection drops,
                        // then leaves the server loop. After a drop, connected stays false and the
                        // outer loop searches again without hosting.
                        while (this.client != null && this.client.isConnected)
                        {
                            if (GameStarted)
                            {
                                connected = true;
                                break;
                            }
                            yield return 0;
                        }
                        break;
                    }
                }

                // Reached when no server was found or none accepted. The client and client
                // discovery are torn down, one frame passes, and this peer broadcasts its
                // S-prefixed data and hosts.
                if (createGame)
                {
                    Debug.Log("Creating Game...");
                    this.StopClient();
                    DestoryDiscovery();
                    yield return 0;
                    myData = "S" + myData;
                    TorderioDiscovery serverDiscovery = CreateServer(myData);
                    InitializeServer();
                }
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Only a client that joined a started game reaches this point.
        client.RegisterHandler(MsgType.Disconnect, OnDisconnect);
        client.RegisterHandler(MsgType.Error, OnClientError);
        int connects = 0;
        // While the game runs, a dropped client retries connectedServer every 2 s, and any
        // connected pass resets connects. After six failed tries in a row, roughly 12.6 s, it ends
        // the current Chapter, or the current Stage if there is no Chapter, with Quit.
        while (GameStarted)
        {
            if (!client.isConnected)
            {
                client.Connect(connectedServer, networkPort);
                yield return new WaitForSeconds(2f);
                connects++;
            }
            else
            {
                connects = 0;
            }

            if (connects > 5)
            {
                if (Chapter.Current != null)
                {
                    Chapter.Current.End(Stage.EndState.Quit);
                    break;
                }
                if (Stage.Current != null)
                {
                    Stage.Current.End(Stage.EndState.Quit);
                    break;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void OnDisconnect(NetworkMessage msg)
    {
        Debug.Log("Disconnected");
    }
    public void OnClientError(NetworkMessage msg)
    {
        var errorMessage = msg.ReadMessage<ErrorMessage>();
        Debug.Log("Error connecting with code " + errorMessage.errorCode);
    }
    public void OnError(NetworkMessage msg)
    {
        var errorMessage = msg.ReadMessage<ErrorMessage>();
        Debug.Log("Error connecting with code " + errorMessage.errorCode);
    }

    public void OnConnected(NetworkMessage msg) {
        Debug.Log("OnConnected Message");
    }

    /// <summary>
    /// Clears discovery and all network state, then starts broadcasting broadcastData on
    /// networkPort + 100. InitializeServer must run afterwards to register its handlers again.
    /// </summary>
    public TorderioDiscovery CreateServer(string broadcastData)
    {
        DestoryDiscovery();
        ResetNetwork();
        TorderioDiscovery new_discovery = this.gameObject.AddComponent<TorderioDiscovery>();
        new_discovery.broadcastPort = networkPort + 100;
        new_discovery.Initialize();
        new_discovery.broadcastData = broadcastData;
        new_discovery.StartAsServer();
        return new_discovery;

    }

    private bool isHost(IPAddress myIP, IPAddress otherIP)
    {
        byte[] myBytes = myIP.GetAddressBytes();
        byte[] otherBytes = otherIP.GetAddressBytes();
        if (myBytes.Length > otherBytes.Length) return true;
        if (myBytes.Length < otherBytes.Length) return false;
        for (int i = 0; i < myBytes.Length; i++)
        {
            if (myBytes[i] < otherBytes[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Copies the bytes into UTF-16 chars, two bytes per char. An odd byte count leaves the char
    /// array one byte short, and BlockCopy throws ArgumentException.
    /// </summary>
    static string BytesToString(byte[] bytes)
    {
        char[] chars = new char[bytes.Length / sizeof(char)];
        System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
        return new string(chars);
    }


}

using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Linq;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

//Networking Stuff
public partial class NetworkPlayer : NetworkBehaviour
{

    public static NetworkPlayer Instance; //static reference used in PlayerManager

    Player player; //an player object

    public List<NetworkAttack> Attacks; //attacks to spawn on other clients

    NetworkIdentity myID; //! custom identity, to which other can send commands/rpc

    [SyncVar(hook ="UpdateKills")] public int kills; //Sync score

    [SyncVar] public float magicFiller;
    [SyncVar] public string playerName;
    [SyncVar] public bool playerReady;
    [SyncVar] public int deaths;
    [SyncVar] public int score;
    [SyncVar] public bool fullVersion;

    public bool untargetable;

    public static List<NetworkPlayer> players = new List<NetworkPlayer>(); //all network players
    public static Stopwatch serverTime = Stopwatch.StartNew(); //clock of the server
    public long globalTimerDelay; //offset of the local clock to the server clock
    public Stopwatch globalTimer = new Stopwatch(); //local clock

    [NonSerialized] [SyncVar] SyncState currState;
    //stage sync
    public enum SyncState
    {
        None, //none of p synced
        StageStart,
        ChapterEnd,
        WaveStart,
        WaveEnd,
        Released ///all players synced, can call release
    }

    //The callback for kills update
    public void UpdateKills(int newValue)
    {
        Networkkills = newValue; //manually set kills
        //So we should set it directly, so no recursion here
        
        foreach (MultiplayerPlayerGUI pg in MultiplayerGUI.instance.playerGuis ) //Update SCORE in gui
        {
            if(pg && pg.player == this)
            {
                pg.UpdateScore();
            }
        }
    }

    public void AddKills(int amount) //method to call to increment scores
    {
        StageMultiplayer stage = Stage.Current as StageMultiplayer; 
        // Once a winner is found, scores are frozen.
        if (stage.foundWinner) //If someone won, no more scores
        {
            return;
        }
        // Setting Networkkills also updates kills, so the check below sees the new total. For
        // example, 2 kills with an amount of -5 gives -3, which is clamped to 0.
        Networkkills = kills + amount;
        if(kills < 0)
        {
            Networkkills = 0;
        }
        // Only gains can end the match. Losses never trigger a victory check.
        if (amount > 0) //If  Killed some creature, then check for victory - who has the highest score
        {
            stage.CheckForVictory();
        }
    }
    
    public void UseEffect() //Added to the Player.PerfromEffect
    {
        // This reads the local player's filler, not this object's.
        if(Instance.magicFiller >= 1f)
        {
            CallCmdRequestEffect(); //request effect
        }

    }

    [Command] //called on client, runs on server
    void CmdRequestEffect()
    {
        NetworkmagicFiller = 0; //Set magic filter to 0
        
        CallRpcUseEffect(); //Send to all clients, to use magic effect
    }

    [ClientRpc] //Handler on clients
    void RpcUseEffect() //Recieved message from the server to use the effect
    {
        // This RPC runs on every client for this object. Only the client that owns it fires the
        // effect.
        if(Instance == this) //send effect to local play
        {
            if(!isServer) //for clients that are not server
            {
                // On a client this changes only the local copy, so the filler reads 0 before the
                // server's SyncVar update arrives.
                NetworkmagicFiller = 0; //When pressed the effect
            }
            Player.Instance.UseEffect(); //Use effect
        }
    }

    public void Killed(Creature creature, int score) //Used in CreatureHealth.Die 
    //when someone kills the enemy - the attacker will be added score
    {
        if(creature && creature.center) //Has the center and not damaged npc (statues etc)
        {
            // The popup is raised one unit above the creature's center.
            CallRpcKilled(creature.center.position + Vector3.up, score);
        }
        else
        {
            Debug.LogError("Creature center not found");
        }
    }

    [ClientRpc]
    public void RpcKilled(Vector3 position, int score)
    {
        // The score popup appears only on the attacker's own client.
        if(Instance == this)
        {
            GUIManager.Instance.Add3DGUI((Stage.Current as StageMultiplayer).pointUI, position) //Show added score
                .GetComponentInChildren<UILabel>().text = "+" + score.ToString();
        }
    }

    // Use this for initialization
    void Awake ()
    {
        myID = GetComponent<NetworkIdentity>(); //get id
        player = GetComponent<Player>(); 

        // The object equal to GameManager's LocalPlayer is disabled here and never enters players.
        if (gameObject == GameManager.Instance.LocalPlayer.gameObject)
        {
            this.enabled = false;
            return; //disable if the local player object
        }
        
        players.Add(this); //Each instance can see other player via this list

        untargetable = false;
    }

    public void Start()
    {
        globalTimer.Reset(); //reset it
        globalTimer.Start();
        if(NetworkGame.instance && !isLocalPlayer && isServer)
        {
            StartCoroutine(SyncTime());
        }
    }

    public IEnumerator SyncTime()
    {
        // Five samples 0.1 s apart feed RpcPing's averaging. This runs only on the server, and
        // only for objects that are not the local player.
        for(int i = 0; i < 5; i++)//5 pings, 0.1 seconds apart
        {
            CallRpcPing(serverTime.ElapsedMilliseconds, NetworkTransport.GetNetworkTimestamp());
            yield return new WaitForSeconds(0.1f);
        }
    }

    public long GetServerTimeMS()
    {
        // The host reads its own stopwatch. Clients add the offset learned from RpcPing.
        if (isServer)
        {
            return serverTime.ElapsedMilliseconds;
        }
        return globalTimer.ElapsedMilliseconds + globalTimerDelay;
    }

    [ClientRpc]
    public void RpcPing(long serverTime, int networkTimestamp)
    {
        if (!hasAuthority) //not local version
        {
            return;
        }
        if(connectionToServer == null)
        {
            return;
        }
        byte error;
        int RTT = NetworkTransport.GetRemoteDelayTimeMS(connectionToServer.hostId, connectionToServer.connectionId, networkTimestamp, out error);
        if(error == (byte)NetworkError.Ok)
        {
            // Here serverTime is the long parameter, which hides the static stopwatch of the same
            // name. Adding the transport delay estimates what the server clock reads on arrival.
            long localTime = serverTime + RTT;
            long delay = localTime - (globalTimer.ElapsedMilliseconds + globalTimerDelay);
            // The first sample sets the offset outright and later ones move it halfway. For
            // example, server 1000 plus RTT 40 against a local 200 gives 840. Next, server 1100
            // plus RTT 50 against 290 + 840 gives a delay of 20, so the offset becomes 850. An
            // offset of exactly 0 counts as unset.
            if(globalTimerDelay == 0)
            {
                globalTimerDelay = delay;
            }
            else
            {
                globalTimerDelay += delay / 2;
            }
        }
    }

    [Command]
    public void CmdPing(long clientTime, int networkTimestamp)
    {
        byte error;
        int RTT = NetworkTransport.GetRemoteDelayTimeMS(connectionToClient.hostId, connectionToClient.connectionId, networkTimestamp, out error);
        if(error == (byte)NetworkError.Ok)
        {
            long localTime = clientTime + RTT;
            long delay = localTime - (globalTimer.ElapsedMilliseconds + globalTimerDelay);

            // Unlike RpcPing, the whole delay is applied at once with no averaging.
            globalTimerDelay += delay/*recive is late so we need to set to the past*/;
        }
    }

    public void IncreaseMagicFiller(float delta) //called in CreatureHealth and MagicBox
    {
        NetworkmagicFiller = magicFiller + delta;
    }

    public void OnDestroy()
    {
        if(Instance==this)
        {
            Instance = null; //set it to null for other classes to see that nothting is there
        }
        players.Remove(this); //will be destroyed, so remove from list
    }

    public void Revived()
    {
        CallCmdRevived();
    }
    
    [Command]
    void CmdRevived()
    {
        player.dead = false;
    }

    public bool PlayingFullVersion() //used when changing effect when pressing magic effect button
    {
        // A non-demo build always counts as full. A demo counts as full if any listed player
        // reports fullVersion.
        if (!GameManager.Instance.Demo) //for server
        {
            return true;
        }
        
        //for clients
        foreach (NetworkPlayer p in players)
        {
            if(p && p.fullVersion)
            {
                return true;
            }
        }
        return false;
    }

    public void PickMagicBox(MagicBox box)
    {
        CallCmdPickMagicBox(box.gameObject, Player.Instance.gameObject);
    }

    [Command]
    public void CmdPickMagicBox(GameObject magicBox, GameObject player)
    {

        MagicBox box = magicBox.GetComponent<MagicBox>();
        if (box)
        {
            // The server keeps the picked flag, so only the first pick request is broadcast.
            if (box.picked)
            {
                return;
            }
            else
            {
                box.picked = true;
            }
        }
        else
        {
            Debug.LogError("MagicBox is not MagicBox");
        }
        CallRpcPickMagicBox(magicBox, player);
    }

    [ClientRpc]
    public void RpcPickMagicBox(GameObject magicBox, GameObject player)
    {
        magicBox.GetComponent<MagicBox>().Pickup(player ? player.GetComponent<Player>() : null);
    }

    [Command]
    public void CmdMagicEffect(int magicEffectIndex, GameObject user, Vector3 position, Vector3 direction, GameObject target)
    {
        StageMultiplayer stage = Stage.Current as StageMultiplayer;
        // Effects travel as indexes into stage.effects, so the server and every client must hold
        // that list in the same order.
        var comp = stage.effects[magicEffectIndex];
        comp.ServerSide(user.GetComponent<Player>(), position, direction, target); //execute logic regardless of the button press
        CallRpcMagicEffect(magicEffectIndex, user, position, direction, target); //this is useful, but will not work on server itself
    }

    public void MagicEffect(MagicEffect magicEffect, Player user, Vector3 position, Vector3 direction, GameObject target)
    {
        StageMultiplayer stage = Stage.Current as StageMultiplayer;
        // FindIndex returns -1 when the effect is not in the list.
        var index = stage.effects.FindIndex((eff) => eff == magicEffect);
        Debug.Log("Send Magic Effect");
        CallCmdMagicEffect(index, user.gameObject, position, direction, target);
    }

    [ClientRpc]
    public void RpcMagicEffect(int magicEffectIndex, GameObject user, Vector3 position, Vector3 direction, GameObject target)
    {
        StageMultiplayer stage = Stage.Current as StageMultiplayer;
        var comp = stage.effects[magicEffectIndex];
        comp.ClientSide(user.GetComponent<Player>(), position, direction, target); //execute logic regardless of the button press
    }

    [Command]
    public void CmdMatchEnded(GameObject winner)
    {
        CallRpcMatchEnded(winner);
    }

    [ClientRpc]
    public void RpcMatchEnded(GameObject winner) //player for local client won (win) or lost(lose)
    {
        Time.timeScale = 0.4f; //slow down the game
        Chapter.Current.running = false;
        // The delay uses unscaled time, so it lasts 2 real seconds. At a time scale of 0.4, a
        // scaled 2 s would take 5 real seconds.
        this.GlobalDelayActionUnscaled(2f, ()=> {
            Time.timeScale = 1f;
            if (Instance.gameObject == winner)
            {
                Stage.Current.EndStage(Stage.EndState.Win);
            }
            else
            {
                Stage.Current.EndStage(Stage.EndState.Lose);
            }
        });
        foreach(Enemy e in Chapter.Current.Enemies)
        {
            if(e && !e.dead)
            {
                e.Kill();
            }
        }
    }

    [ClientRpc]
    public void RpcSetPlayersCount(int players)
    {
        NetworkGame.playersCount = players;
        NetworkGame.GameStarted = true;
    }
    
    [ClientRpc]
    public void RpcStartMultiplayer(int kills)
    {
        NetworkGame.TargetKills = kills;
        GameManager.Instance.StartMultiplayer();
    }

    public void StartMultiplyaerCoop()
    {
        CallRpcStartMultiplayerCoop(GameManager.Instance.difficulty);
    }

    [ClientRpc]
    public void RpcStartMultiplayerCoop(GameManager.Difficulty difficulty)
    {
        GameManager.Instance.difficulty = difficulty;
        GameManager.Instance.StartCoop();
    }
    public static bool IsHost
    {
        get
        {
            if(Instance != null)
            {
            return Instance.isServer;
            }
            // With no local NetworkPlayer, this counts as host.
            return true; //most probably single player
        }
    }

    public void Init()
    {
        DebugEx.Log("isLocalPlayer", isLocalPlayer);
        // Only the first local player becomes Instance. Later calls do not register the handler or
        // name again.
        if (Instance != null)
        {
            return; //already initialized
        }
        Debug.Log("NetworkPlayer Initialized");
        Instance = this; //This will be local player
        RegisterHandler<FireMessage>(KMsgType.Fire, OnFireMessage);
        CallCmdSetName(User.Current.Nickname);
        // Starts as false. CmdSetStatus can raise it later.
        NetworkfullVersion = false;
        player.DeathEvent += (w,c) => OnDeath();
    }

    //Client to server to notify about death
    [Command] //CMD cannot have arguments except some types - so no weapon can be sent
    public void CmdOnDeath()
    {
        player.dead = true;
        Networkdeaths = deaths + 1;
        NetworkmagicFiller = 0;
    }
    
    public void OnDeath()
    {
        CallCmdOnDeath();
        player.ResetEffect();
    }
    //callback for moving stuff, etc
    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();
        Init();
    }

    [Command]
    public void CmdSetStatus(bool full)
    {
        NetworkfullVersion = full;
    }

    [Command]
    public void CmdSetName(string name)
    {
        NetworkplayerName = name;
    }

    [Command]
    public void CmdReadyLobby()
    {
        NetworkplayerReady = true; //ready to start
    }

    //State sync stuff

    [Command]
    void CmdSyncState(SyncState state, SyncState excpectedState) //Server sets the state
    {
        // Compare-and-set: the state changes only if the current state matches the expected one. A
        // repeated or late proposal therefore cannot overwrite Released.
        if (currState == excpectedState)
        {
            NetworkcurrState = state;
        }
   }

    public IEnumerator WaitForWaveStart()
    {
        yield return StartCoroutine(SyncStates(SyncState.WaveStart));
    }

    public IEnumerator WaitForWaveEnd()
    {
        yield return StartCoroutine(SyncStates(SyncState.WaveEnd));
    }

    public static IEnumerator SyncStates(SyncState state)
    {
        //wait until the local player exists and is not syncing
        while (!(Instance && Instance.currState == SyncState.None))
        {
            yield return null;
        }
        if(Instance.isServer)
        {
            Instance.NetworkcurrState = state;
            var allSynced = false;
            while (!allSynced)
            {
                allSynced = true;
                //wait until all players are here
                while(players.Count != NetworkGame.playersCount)
                {
                    yield return null;
                }
                foreach(var p in players)
                {
                    if(p && p.currState != state) //To all players 
                    { 
                        allSynced = false; //Someone not synced yet
                    }
                }
                yield return null;
            }
            // Every listed player is released together, and only after each has reported the same
            // state.
            foreach(var p in players)
            {
                if(p)
                {
                    p.NetworkcurrState = SyncState.Released; //release all players
                }
            }
            Instance.NetworkcurrState = SyncState.None;
        }
        else //for clients
        {
            Instance.CallCmdSyncState(state, SyncState.None); //propose state to server
            var lastPing = Time.unscaledTime;
            while (!Instance || Instance.currState != SyncState.Released) //wait for release
            {
                //keep sending state to server
                if (Instance && Instance.currState == SyncState.None && Time.unscaledTime - lastPing > 0.5f)
                {
                    lastPing = Time.unscaledTime;
                    Instance.CallCmdSyncState(state, SyncState.None);
                    yield return new WaitForSeconds(0.1f);
                }
                yield return null;
            }

            // Resets to None only from Released, which readies this player for the next sync.
            Instance.CallCmdSyncState(SyncState.None, SyncState.Released);
        }
    }

    public void RegisterHandler<T>(KMsgType msg, Action<T> callback) where T : MessageBase, new()
    {
        // The message type travels as a short, so KMsgType values must fit in that range.
        connectionToServer.RegisterHandler((short) msg, (NetworkMessage networkMessage) =>
        {
            var message = networkMessage.ReadMessage<T>();
            callback(message);
        });
    }

    public WeaponAttackID GetIDByAttack(AttackScript attack)
    {
        // wId counts the position in Firsts and subId the position within that weapon's Attacks.
        // Both peers need the same weapon config order for GetAttackByID to resolve the pair.
        var wId = 0;
        foreach(WeaponConfig.WConfig wConfig in player.weaponConfig.Firsts)
        {
            var subId = 0;
            if(wConfig.Weapon.gameObject == attack.gameObject)
            {
                foreach(var atk in wConfig.Weapon.Attacks)
                {
                    if(atk == attack)
                    {
                        return new WeaponAttackID(wId, subId);
                    }
                    subId++;
                }
            }
            wId++;
        }
        Debug.LogError("Could not find attack script", attack);
        // An id of -1 marks an attack that was not found, and SendFireMessage drops it.
        return new WeaponAttackID(-1, 0);
    }
    public AttackScript GetAttackByID(WeaponAttackID waid)
    {
        return player.weaponConfig.Firsts[waid.id].Weapon.Attacks[waid.subID];
    }

    public void Send(KMsgType msg, MessageBase message)
    {
        connectionToServer.Send((short)msg, message);
    }

    public void SendFireMessage(AttackScript attack, NetworkIdentity target, Vector3 position,
        Vector3 targetPoint, Vector3 direction)
    {
        var id = GetIDByAttack(attack);
        if (id.id < 0) return; //Attack is not registered

        FireMessage message = new FireMessage();
        message.owner = myID;
        message.position = position;
        message.targetID = target;
        message.targetPoint = targetPoint;
        message.direction = direction;
        message.weaponAttackID = id;

        Send(KMsgType.Fire, message);
    }

    public void OnFireMessage(FireMessage netMsg)
    {
        Transform target = null;

        if (netMsg.targetID)
        {
            target = netMsg.targetID.transform;
        }
        // The attack is looked up on the sender's NetworkPlayer, not on this one.
        AttackScript attack = netMsg.owner.gameObject.GetComponent<NetworkPlayer>().GetAttackByID(netMsg.weaponAttackID);
        attack.canShoot = true;
        attack.Do(target, netMsg.targetPoint, netMsg.direction, netMsg.position); //this should spawn on the client
    }
}

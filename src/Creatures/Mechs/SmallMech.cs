/*
 * Networked mech creature: on the host, Update drives the animator from rigidbody speed and the
 * AI's move target, and state changes (flight mode, turret target, shields, arm loss) are pushed
 * to clients as ClientRpcs, which the host's own copy ignores. Every frame LateUpdate eases the
 * turret Top toward its goal through the shared topQuat, which WakeUp, LookAt and RpcSetTarget
 * reseed from the turret's current pose so it never jumps. WakeUp runs the base wake-up alongside
 * the Astroid landing animation. Each Call* method writes an RPC message, the static constructor
 * maps its id to an InvokeRpc* handler, and that handler reads the arguments and calls the
 * matching Rpc* method.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public partial class SmallMech : Creature
{
    /// <summary>
    /// Turret part: LateUpdate sets its rotation from topQuat every frame, and in flight mode also
    /// pins its position to this transform.
    /// </summary>
    public Transform Top;
    /// <summary>
    /// Aim origin for GetYRotation; its localRotation is factored out so that this child, not Top
    /// itself, ends up facing the target.
    /// </summary>
    public Transform TopLookAt;
    /// <summary>
    /// When null, LateUpdate eases the turret back to the body's forward direction.
    /// </summary>
    public Transform Target;
    /// <summary>
    /// On the host, the death of either arm triggers an RPC that kills the same arm on every
    /// client.
    /// </summary>
    public Destroyable LeftArm;
    public Destroyable RightArm;

    /// <summary>
    /// Its velocity drives the host's walk animation in Update; it is made non-kinematic at the end
    /// of WakeUp.
    /// </summary>
    private new Rigidbody rigid;
    private int moveHash;
    private int speedHash;
    /// <summary>
    /// Set only by TurnFlightMode; this class never clears it.
    /// </summary>
    private bool flightMode = false;

    public SmallMech() {}

    /// <summary>
    /// Arm death is subscribed only on the host, so the host alone reports it and clients learn of
    /// it through RpcHitLeft and RpcHitRight.
    /// </summary>
    public override void Awake() {
        this.moveHash = Animator.StringToHash("Move");
        this.speedHash = Animator.StringToHash("Speed");

        this.rigid = GetComponent<Rigidbody>();

        base.Awake();
        if (NetworkPlayer.IsHost)
        {
            LeftArm.DeathEvent += (w, c) => this.CallRpcHitLeft();
            RightArm.DeathEvent += (w, c) => this.CallRpcHitRight();
        }
    }

    /// <summary>
    /// Gives the body the turret's current orientation and swaps the body and Top positions, so the
    /// body takes the turret's place; the host then tells clients, whose RpcTurnFlightMode goes
    /// through the AI's TurnFlightMode.
    /// </summary>
    public void TurnFlightMode() {
        this.flightMode = true;
        this.transform.rotation = this.topQuat;

        var pos = this.transform.position;
        this.transform.position = Top.transform.position;
        Top.transform.position = pos;
        if (NetworkPlayer.IsHost)
        {
            this.CallRpcTurnFlightMode();
        }
    }

    /// <summary>
    /// The time argument is ignored and the base death always runs with 0.
    /// </summary>
    public override IEnumerator Dead(float time) {
        return base.Dead(0);
    }

    /// <summary>
    /// Drops the mech in from off to the side: it starts small beside its resting spot and grows as
    /// it slides into place over time seconds, with a trail particle on the way and an impact
    /// particle on landing.
    /// </summary>
    public IEnumerator Astroid(float time = 0.5f)
    {
        // Position sync is turned off first so network updates do not fight the scripted motion;
        // it is turned back on only at the end.
        yield return ai.DisablePositionSync();
        var pos = this.transform.position;
        var dir = Board.Current.transform.position - Player.Instance.transform.position;
        dir.y = 0;
        dir.Normalize();
        // The horizontal unit direction from the player toward the board is turned by a random yaw
        // of 60 to 300 degrees, so it always points at least 60 degrees away from that line.
        var pos2 = Quaternion.Euler(0, Random.Range(60, 300), 0) * dir;
        pos2.y = Player.Instance.transform.position.y;
        // Example: with the rotated direction (1, 0, 0) and a factor of 0.3, the start lies 0.3
        // units along negative X from the resting spot, at the player's height.
        pos2.x = pos.x - pos2.x * Random.Range(0.2f, 0.4f);
        pos2.z = pos.z - pos2.z * Random.Range(0.2f, 0.4f);
        this.transform.position = pos2;
        var start = pos2;
        GameObject astroid = null;
        if (this.AstroidParticle)
        {
            astroid = (GameObject) Instantiate(this.AstroidParticle);
            astroid.transform.parent = this.transform;
            astroid.transform.localScale = this.AstroidParticle.transform.localScale;
            astroid.transform.localPosition = this.AstroidParticle.transform.localPosition;
            astroid.transform.localRotation = this.AstroidParticle.transform.localRotation;
            // The trail is parented to the mech, aimed at the landing point, then tilted 90
            // degrees about its local X axis.
            astroid.transform.LookAt(pos);
            astroid.transform.Rotate(90, 0, 0);
        }
        var initScale = this.transform.localScale;
        // A time of zero or less skips the loop, and the snap below places the mech directly.
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            this.transform.position = Vector3.Lerp(start, pos, t / time);
            this.transform.localScale = Vector3.Lerp(initScale * 0.1f, initScale, t / time);
            yield return 0;
        }
        // The loop ends with t/time just under 1, so position and scale are set exactly here.
        this.transform.position = pos;
        this.transform.localScale = initScale;

        var normal = Vector3.Reflect(pos - start, Vector3.up);

        if (astroid)
        {
            // Stops the emitter and its child systems, then destroys it after 2 seconds so the
            // particles already emitted can fade out.
            astroid.GetComponent<ParticleSystem>().Stop(true);
            Destroy(astroid, 2);
        }

        if (this.ImpactParticle)
        {
            var impact = (GameObject) Instantiate(this.ImpactParticle);
            // Parented to the stage, not the mech, so the impact stays where the mech landed.
            impact.transform.parent = Stage.Current.transform;
            impact.transform.position = this.transform.position;
            impact.transform.localScale = this.ImpactParticle.transform.localScale;
            impact.transform.localRotation = this.ImpactParticle.transform.localRotation;
        }
        yield return ai.Wait(0.3f);
        yield return ai.EnablePositionSync();
    }

    /// <summary>
    /// The AI's Legs are disabled while wake-up and landing run. Afterwards physics is turned on
    /// and topQuat is seeded from the turret's real pose, so LateUpdate's easing starts from where
    /// Top points.
    /// </summary>
    public override IEnumerator WakeUp(float time, float colliderTime = 0) {
        Destroyable reFoot = null;
        if (ai is SmallMechAI) {
            reFoot = (ai as SmallMechAI).Legs;
            if (reFoot) {
                reFoot.enabled = false;
            }
        }
        // Both coroutines run together; execution continues only after ai.Parallel returns.
        yield return ai.Parallel(this.BaseWakeUp(time, colliderTime), this.Astroid());
        if (reFoot) {
            reFoot.enabled = true;
        }
        this.rigid.isKinematic = false;
        this.topQuat = Top.rotation;
    }

    /// <summary>
    /// Damage below 1 is ignored. Otherwise it waits one frame, flashes only while still alive, and
    /// fires the "Hit" trigger when hit animations exist.
    /// </summary>
    public override IEnumerator Hit(Vector3 position, float damage) {
        if (damage < 1) yield break;
        yield return 0;

        if (!dest.dead) {
            StartCoroutine(FlashHit(0.1f, 0f, 0.2f));
        }

        if (hitAnimations > 0) {
            this.animator.SetTrigger("Hit");
        }
    }

    /// <summary>
    /// Outside flight mode topQuat is first synced to the turret's current rotation. An RPC goes
    /// out only when the target actually changes to a non-null one and a NetworkGame instance
    /// exists, so clearing the target is not sent.
    /// </summary>
    public override IEnumerator LookAt(Transform target) {
        var oldTarget = this.Target;
        if (this.flightMode) this.Target = target;
        else {
            this.topQuat = this.Top.rotation;
            this.Target = target;
        }
        if (oldTarget != this.Target && target != null && NetworkGame.instance)
        {
            this.CallRpcSetTarget(target.gameObject);
        }
        yield break;
    }

    [ClientRpc]
    public void RpcTurnFlightMode() {
        // The host returns because it has already applied the change itself.
        if (NetworkPlayer.IsHost) { return; }
        (this.ai as SmallMechAI).TurnFlightMode();
    }

    [ClientRpc]
    public void RpcSetTarget(GameObject target) {
        if (NetworkPlayer.IsHost) { return; }
        if (!this.flightMode) {
            this.topQuat = this.Top.rotation;
        }
        this.Target = target.transform;
    }

    [ClientRpc]
    public void RpcSpawnShield(Vector3 position, Quaternion rotation) {
        if (NetworkPlayer.IsHost) { return; }
        // Shields are spawned only when the AI is a SmallMechAI; any other AI makes this a no-op.
        if (this.ai is SmallMechAI) {
            (this.ai as SmallMechAI).InstantiateShield(position, rotation);
        }
    }

    [ClientRpc]
    public void RpcDestroyShield()
    {
        if (NetworkPlayer.IsHost) { return; }
        if (this.ai is SmallMechAI)
        {
            (this.ai as SmallMechAI).DestroyShield();
        }
    }

    public override IEnumerator LookAt(Vector3 target) {
        throw new System.NotImplementedException("Yo");
    }

    /// <summary>
    /// Look rotation from TopLookAt toward Target, times the inverse of TopLookAt's local rotation,
    /// so that applying it to Top makes TopLookAt face the target. Target must be non-null.
    /// </summary>
    public Quaternion GetYRotation() {
        var dir = this.Target.position - this.TopLookAt.position;
        var rotation = Quaternion.LookRotation(dir);
        return rotation * Quaternion.Inverse(this.TopLookAt.localRotation);
    }

    /// <summary>
    /// Unlike the two-argument Hit, this also shows the damage number at the hit position and fires
    /// "GotHit" instead of "Hit".
    /// </summary>
    public override IEnumerator Hit(Vector3 position, float damage, int type) {
        if (damage < 1) yield break;
        yield return 0;
        dest.ShowHitPoints(damage, position);

        if (!dest.dead) {
            StartCoroutine(FlashHit(0.1f, 0f, 0.2f));
        }

        if (hitAnimations > 0) {
            this.animator.SetTrigger("GotHit");
        }
    }

    [ClientRpc]
    public void RpcHitLeft() {
        if (this.LeftArm) {
            this.LeftArm.Kill();
            this.LeftArm.OnHit(null, null, true);
        }
    }

    [ClientRpc]
    public void RpcHitRight() {
        if (this.RightArm) {
            this.RightArm.Kill();
            this.RightArm.OnHit(null, null, true);
        }
    }

    public void GotHitLeft() {
        this.animator.SetTrigger("HitLeft");
    }

    public void GotHitRight() {
        this.animator.SetTrigger("HitRight");
    }

    /// <summary>
    /// Reverse and Normal set the Speed parameter to -1 and 1 so the current animation plays
    /// backward or forward.
    /// </summary>
    public void Reverse() {
        this.animator.SetFloat(this.speedHash, -1);
    }

    public void Normal() {
        this.animator.SetFloat(this.speedHash, 1);
    }

    /// <summary>
    /// Host only. For a SmallMechAI, speeds above 0.05 set Move to 1 and Speed to 0.5, and being
    /// within 0.1 units of the AI target (squared 0.01) forces Move to 0. At low speed away from
    /// the target, Move keeps its previous value.
    /// </summary>
    public void Update() {
        if (!NetworkPlayer.IsHost) { return; }

        var mech = this.rigid;
        var ai = this.ai;
        if (mech && ai is SmallMechAI) {
            var v = mech.velocity.magnitude;
            if (v > 0.05f) {
                this.animator.SetInteger(this.moveHash, 1);
                this.animator.SetFloat(this.speedHash, 0.5f);
            } else if (v < -0.1f) {
                this.animator.SetInteger(this.moveHash, 1);
                this.animator.SetFloat(this.speedHash, -Mathf.Clamp(-v / 2, 0.5f, 1f));
            }

            if (((ai as SmallMechAI).target - this.transform.position).sqrMagnitude < 0.01f) {
                this.animator.SetInteger(this.moveHash, 0);
            }
        } else if (mech && ai is MechTwinAI) {
            var v = mech.velocity.magnitude;
            // For a MechTwinAI, Move is 1 only while moving and more than 0.3 units (squared 0.09)
            // from the target; otherwise it is 0.
            var distSq = ((ai as MechTwinAI).target - this.transform.position).sqrMagnitude;

            if (v > float.Epsilon && distSq > 0.09f) {
                this.animator.SetInteger(this.moveHash, 1);
            } else {
                this.animator.SetInteger(this.moveHash, 0);
            }

            if (distSq < 0.01f) {
                this.animator.SetInteger(this.moveHash, 0);
            }
        } else {
            this.animator.SetInteger(this.moveHash, 0);
        }
    }

    /// <summary>
    /// Runs after animation each frame, so these rotations override the animated pose. The easing
    /// step is RotateSpeed × deltaTime: with RotateSpeed 5 at 50 fps each frame covers 10% of the
    /// remaining angle, and a step of 1 or more snaps.
    /// </summary>
    public void LateUpdate() {
        if (this.dest.dead) return;
        // In flight mode the body turns toward the target, or holds its rotation without one, Top
        // is kept at the body's position, and the turret aligns with the body's forward.
        if (this.flightMode) {
            var rot = this.Target ? Quaternion.LookRotation(this.Target.position - this.transform.position) : this.transform.rotation;
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, rot, Time.deltaTime * this.RotateSpeed);
            this.Top.transform.position = this.transform.position;
            this.topQuat = Quaternion.Slerp(this.topQuat, Quaternion.LookRotation(this.transform.forward) * Quaternion.Inverse(this.TopLookAt.localRotation), this.RotateSpeed * Time.deltaTime);
            this.Top.rotation = this.topQuat;
        } else if (this.Target) {
            this.topQuat = Quaternion.Slerp(this.topQuat, this.GetYRotation(), this.RotateSpeed * Time.deltaTime);
            this.Top.rotation = this.topQuat;
        } else {
            // With no target the turret eases back to the body's forward, with TopLookAt's local
            // rotation factored out as in GetYRotation.
            this.topQuat = Quaternion.Slerp(this.topQuat, Quaternion.LookRotation(this.transform.forward) * Quaternion.Inverse(this.TopLookAt.localRotation), this.RotateSpeed * Time.deltaTime);
            this.Top.rotation = this.topQuat;
        }
    }
    
    /// <summary>
    /// Exposes base.WakeUp as an ordinary enumerator that WakeUp hands to ai.Parallel.
    /// </summary>
    private IEnumerator BaseWakeUp(float time, float colliderTime)
    {
        return base.WakeUp(time, colliderTime);
    }

    private void UNetVersion()
    {
    }

    /// <summary>
    /// Handlers registered in the static constructor: each refuses to run when no client is active,
    /// then reads arguments in the order the matching Call* method wrote them.
    /// </summary>
    protected static void InvokeRpcRpcTurnFlightMode(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcTurnFlightMode called on server.");
            return;
        }
        ((SmallMech)obj).RpcTurnFlightMode();
    }

    protected static void InvokeRpcRpcSetTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetTarget called on server.");
            return;
        }
        ((SmallMech)obj).RpcSetTarget(reader.ReadGameObject());
    }

    protected static void InvokeRpcRpcSpawnShield(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSpawnShield called on server.");
            return;
        }
        ((SmallMech)obj).RpcSpawnShield(reader.ReadVector3(), reader.ReadQuaternion());
    }

    protected static void InvokeRpcRpcDestroyShield(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDestroyShield called on server.");
            return;
        }
        ((SmallMech)obj).RpcDestroyShield();
    }

    protected static void InvokeRpcRpcHitLeft(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcHitLeft called on server.");
            return;
        }
        ((SmallMech)obj).RpcHitLeft();
    }

    protected static void InvokeRpcRpcHitRight(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcHitRight called on server.");
            return;
        }
        ((SmallMech)obj).RpcHitRight();
    }

    /// <summary>
    /// Each Call* method works only while a server is active. It writes two leading shorts, the
    /// packed RPC id, this object's netId, then any arguments, and sends the message on channel 0.
    /// </summary>
    public void CallRpcTurnFlightMode()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTurnFlightMode called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)SmallMech.kRpcRpcTurnFlightMode);
        writer.Write(GetComponent<NetworkIdentity>().netId);

        this.SendRPCInternal(writer, 0, "RpcTurnFlightMode");
    }

    public void CallRpcSpawnShield(Vector3 position, Quaternion rotation)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSpawnShield called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)SmallMech.kRpcRpcSpawnShield);
        writer.Write(GetComponent<NetworkIdentity>().netId);

        // Must stay in the order InvokeRpcRpcSpawnShield reads them.
        writer.Write(position);
        writer.Write(rotation);
        this.SendRPCInternal(writer, 0, "RpcSpawnShield");
    }

    public void CallRpcDestroyShield()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDestroyShield called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)SmallMech.kRpcRpcDestroyShield);
        writer.Write(GetComponent<NetworkIdentity>().netId);

        this.SendRPCInternal(writer, 0, "RpcDestroyShield");
    }

    public void CallRpcHitLeft()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcHitLeft called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)SmallMech.kRpcRpcHitLeft);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        this.SendRPCInternal(writer, 0, "RpcHitLeft");
    }

    public void CallRpcHitRight()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcHitRight called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)SmallMech.kRpcRpcHitRight);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        this.SendRPCInternal(writer, 0, "RpcHitRight");
    }

    /// <summary>
    /// Assigns each RPC id and registers the handler for it, so an incoming message carrying that
    /// id runs the matching InvokeRpc* method. Sender and receiver must agree on these ids.
    /// </summary>
    static SmallMech()
    {
        SmallMech.kRpcRpcTurnFlightMode = 2045350858;
        NetworkBehaviour.RegisterRpcDelegate(typeof(SmallMech), SmallMech.kRpcRpcTurnFlightMode, new NetworkBehaviour.CmdDelegate(SmallMech.InvokeRpcRpcTurnFlightMode));
        SmallMech.kRpcRpcSetTarget = -449218791;
        NetworkBehaviour.RegisterRpcDelegate(typeof(SmallMech), SmallMech.kRpcRpcSetTarget, new NetworkBehaviour.CmdDelegate(SmallMech.InvokeRpcRpcSetTarget));
        SmallMech.kRpcRpcSpawnShield = -1452319798;
        NetworkBehaviour.RegisterRpcDelegate(typeof(SmallMech), SmallMech.kRpcRpcSpawnShield, new NetworkBehaviour.CmdDelegate(SmallMech.InvokeRpcRpcSpawnShield));
        SmallMech.kRpcRpcDestroyShield = 1670071177;
        NetworkBehaviour.RegisterRpcDelegate(typeof(SmallMech), SmallMech.kRpcRpcDestroyShield, new NetworkBehaviour.CmdDelegate(SmallMech.InvokeRpcRpcDestroyShield));
        SmallMech.kRpcRpcHitLeft = 862993984;
        NetworkBehaviour.RegisterRpcDelegate(typeof(SmallMech), SmallMech.kRpcRpcHitLeft, new NetworkBehaviour.CmdDelegate(SmallMech.InvokeRpcRpcHitLeft));
        SmallMech.kRpcRpcHitRight = 988670723;
        NetworkBehaviour.RegisterRpcDelegate(typeof(SmallMech), SmallMech.kRpcRpcHitRight, new NetworkBehaviour.CmdDelegate(SmallMech.InvokeRpcRpcHitRight));
        NetworkCRC.RegisterBehaviour("SmallMech", 0);
    }

    /// <summary>
    /// Adds no state of its own; dirtiness comes only from the base serialization.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool flag2 = false;
        bool result = base.OnSerialize(writer, forceAll);
        return flag2 | result;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
    
    /// <summary>
    /// Set once in the static constructor and written into every outgoing message by the matching
    /// Call* method.
    /// </summary>
    private static int kRpcRpcTurnFlightMode;
    private static int kRpcRpcSetTarget;
    private static int kRpcRpcSpawnShield;
    private static int kRpcRpcDestroyShield;
    private static int kRpcRpcHitLeft;
    private static int kRpcRpcHitRight;
}

/*
 * Golem boss that lands like a meteor, sleeps and wakes with its HP bar hidden or shown, and runs
 * attacks gated by animation completion flags. Attack and Kick set an animator value and clear a
 * per-slot flag, then wait until AttackAnimation sets that flag before applying the attack.
 * Astroid moves and scales the golem onto its target and spawns an impact crater that fades once
 * the golem dies. Kick turns another enemy's "SittingCenter" child into a spinning trigger
 * projectile aimed at the player, with the enemy's body parented under it. Spin handles that
 * projectile's rotation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class Golem : Creature
{
    public GameObject AstroidParticle;
    public GameObject ImpactParticle;
    public ParticleSystem attackParticle;
    private AstroidHole impact;
    public Transform Spline;

    public KAudioClip KickSound;
    public KAudioClip SummonSound;

    [HideInInspector] public bool fallen;

    private const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

    public bool sleeping = true;
    private bool startedSleep = true; // first time boss should sleep silently
    /// <summary>
    /// Holds one flag per entry of attack, indexed by slot. Attack and Kick set a slot to false,
    /// and AttackAnimation sets it to true.
    /// </summary>
    private bool[] attackFinished;
    public bool gotUp;

    public override void Awake() {
        base.Awake();
        // The array is sized from attack.Count here, so later additions to attack have no flag.
        attackFinished = new bool[attack.Count];
        dest.DeathEvent += delegate(Weapon w, Collision c) {
            sleeping = false;
        };
    }

    public override IEnumerator WakeUp(float time, float colliderTime = 0) {
        return base.WakeUp(time, colliderTime);
    }

    public override IEnumerator Dead(float time){
        // Dies over about 3.5 s plus the GridOut time: a 0.5 s pause, then the death animation,
        // then 3 s before GridOut.
        yield return new WaitForSeconds(0.5f);
        animator.SetInteger("Dead", 1);
        yield return new WaitForSeconds(3f);
        yield return StartCoroutine(GridOut(1f, true));
        Destroy(gameObject);
    }


    public void LateUpdate() {
        if (Spline && !dest.dead) {
            // Adds 40 degrees about local Z once per frame, so the spin speed depends on frame
            // rate. It stops once the golem is dead.
            Spline.Rotate(0, 0, 40);
        }
    }

    public IEnumerator Astroid(Vector3 frm, Vector3 target, float time = 0.5f) {
        GameObject astroPart = null;
        if (AstroidParticle){
            var part = (GameObject) Instantiate(AstroidParticle);
            part.transform.parent = transform;
            part.transform.localScale = AstroidParticle.transform.localScale;
            part.transform.localPosition = AstroidParticle.transform.localPosition;
            part.transform.localRotation = AstroidParticle.transform.localRotation;
            // Aims the trail at the target, then tilts it 90 degrees on X.
            part.transform.LookAt(target);
            part.transform.Rotate(90,0,0);
            astroPart = part;
        }
        var scale = transform.localScale;
        var rot = transform.localRotation;
        float t = 0;
        // Moves and grows the golem linearly. With time 0.5, at t = 0.25 it is halfway there at
        // 55% scale. After the loop, position and scale are set exactly.
        while (t < time) {
            transform.position = Vector3.Lerp(frm, target, t / time);
            transform.localScale = Vector3.Lerp(scale*0.1f, scale, t / time);
            t += Time.deltaTime;
            yield return 0;
        }
        transform.position = target;
        transform.localScale = scale;
        // Reflecting across the up normal flips only the vertical part, so a fall direction
        // (1,-2,0) becomes (1,2,0) for the thrown rocks.
        var dirA = Vector3.Reflect(target - frm, Vector3.up);

        if (astroPart){
            astroPart.GetComponent<ParticleSystem>().Stop(true);
            Destroy(astroPart, 2);
        }

        if (ImpactParticle){
            var go = (GameObject) Instantiate(ImpactParticle);
            go.transform.parent = Stage.Current.transform;
            go.transform.position = transform.position;
            go.transform.localScale = ImpactParticle.transform.localScale;
            go.transform.localRotation = ImpactParticle.transform.localRotation;
            impact = go.GetComponent<AstroidHole>();
            // Each call adds another death handler, which hides the current crater 0.1 s after
            // death.
            dest.DeathEvent += delegate(Weapon w, Collision c) {
                FadeImpact();
            };
            impact.RocksDir(dirA);
        }

        fallen = true;
    }

    private void FadeImpact(){
        var hole = impact;
        GameManager.Instance.DelayAction(0.1f, hole.Hide);
    }

    /// <summary>
    /// Maps an animation index to an attack slot by the first AttackScriptAnimated with that
    /// AnimationIndex, otherwise index minus one. For example, index 4 with no match marks slot 3.
    /// "Attack" is reset only if it still shows this index.
    /// </summary>
    private void AttackAnimation(int index) {
        var ix = index;
        var i = index - 1;
        for (var j = 0; j < attack.Count; j++) {
            if (attack[j] is AttackScriptAnimated && ix == (attack[j] as AttackScriptAnimated).AnimationIndex) {
                i = j;
                break;
            }
        }
        attackFinished[i] = true;
        if (animator.GetInteger("Attack") == ix) {
            animator.SetInteger("Attack", 0);
        }
    }

    public void SleepStarting() { startedSleep = true; }

    public IEnumerator Sleep() {
        animator.SetBool("Sleep", true);
        sleeping = true;
        gotUp = false;
        var enemy = dest as Enemy;
        enemy.ShowHPBar = false;
        while (!startedSleep) yield return 0;
    }

    public IEnumerator GetUp(int speed = 1) {
        animator.SetBool("Sleep", false);
        animator.SetInteger("AwakeSpeed", speed);
        sleeping = false;
        startedSleep = false;
        // Speed must be positive. Speed 2 waits 0.5 s before the golem counts as up and its HP bar
        // shows again.
        yield return new WaitForSeconds(1f / speed);
        gotUp = true;
        var enemy = dest as Enemy;
        enemy.ShowHPBar = true;
    }

    public IEnumerator Kick(Enemy e) {
        animator.SetInteger("Attack", 4);
        attackFinished[2] = false;
        while (!attackFinished[2]) yield return 0;
        OnAttack.Invoke(attack[2].weapon, 3, e.gameObject); 
        KickSound.Play();
        // вывалить мяч и дать ему скорость в направлении игрока
        var ball = e.transform.Find("SittingCenter");
        // Swaps the parenting so the enemy's body becomes a child of the ball and moves with it.
        ball.transform.parent = e.transform.parent;
        e.transform.parent = ball;
        // Components are added only when missing, so a ball that already has them keeps its own.
        if (!ball.GetComponent<Rigidbody>()) {
            var r1 = ball.GetComponentInChildren<Rigidbody>();
            ball.gameObject.AddComponent<Rigidbody>();
        }
        if (!ball.GetComponent<Collider>()) {
            ball.gameObject.AddComponent<SphereCollider>().radius = 0.4f;
            ball.gameObject.AddComponent<CollisionPasser>().MainObject = e.gameObject;
        }
        if (!ball.GetComponent<Weapon>()) {
            var w = ball.gameObject.AddComponent<Weapon>();
            w.Side = Side.Bad;
            w.Damage = 20;
            w.DestroyOnHit = false;
            // Destroys the ball object, with the enemy body now under it, after 2 s.
            Destroy(w.gameObject, 2);
            if (e.GetComponent<Golem>()) {
                this.DelayAction(0.1f, e.GetComponent<Golem>().FadeImpact);
            }
        }
        e.dead = true; //disabling body
        ball.GetComponent<Collider>().isTrigger = true;
        ball.GetComponent<Rigidbody>().useGravity = false;
        // Launches the ball toward the player at 175/16 = 10.9375 units per second, as a trigger
        // with gravity off.
        ball.GetComponent<Rigidbody>().velocity = ((Player.Instance.transform.position - ball.transform.position).normalized) *
                                      175 / 16;
        var target = (Player.Instance.transform.position - ball.transform.position).normalized;
        // Negates the x and z of target to get the axis passed to Spin, and tilts target by -90
        // degrees around it.
        var right = Quaternion.Euler(0,-180,0) * target;
        var towards = Quaternion.AngleAxis(-90, right) * target;
        var towardsAngle = Vector3.Angle(target, towards);
        StartCoroutine(Spin(ball, towards, target, towardsAngle));
        var tr = Player.Instance.transform.position;
        e.DelayAction(0.25f, delegate {
            e.creature.animator.SetBool("Open", true);
        });
    }

    /// <summary>
    /// Over 0.5 s the target rolls about its own right axis at 720 degrees per second, about one
    /// full turn. For the first 0.25 s it also turns about world up by an angle taken from the yaw
    /// gap between its rotation and the flattened direction. For example, a gap of -270 gives 270,
    /// which becomes -90 and then +90, so it yaws 90 degrees at 360 degrees per second. The
    /// towardsAngle argument is replaced by this value.
    /// </summary>
    public static IEnumerator Spin(Transform target, Vector3 axis, Vector3 towardsDir, float towardsAngle) {
        float t = 0;
        float spinTime = 0.5f;
        float lookAtTime = 0.25f; // how much time to rotate forward
        var spins = 360 / (spinTime); // how many spins in a second
        towardsDir.y = 0;
        var quat = (Quaternion.LookRotation(towardsDir).eulerAngles-target.rotation.eulerAngles);

        towardsAngle = -quat.y;
        if (towardsAngle > 180)
            towardsAngle = -(360-towardsAngle);
        towardsAngle = -towardsAngle;
        var deltaTowards = towardsAngle / (lookAtTime);
        while (t < spinTime) {
            target.RotateAround(target.position, target.right, Time.deltaTime * spins);
            if (t < lookAtTime)
                target.RotateAround(target.position, Vector3.up, Time.deltaTime*deltaTowards);
            t += Time.deltaTime;
            yield return 0;
        }
    }
    
    public void StartAttack(int type) {
        // Only type 1 has a particle, and Attack stops it after the animation finishes.
        if (type == 1 && attackParticle)
            attackParticle.Play();
    }

    public override IEnumerator Attack(Transform target, int type = 1){
        // Type 3 becomes 1. Type 2 stays only when Randomer.Chance(60) returns true.
        if (type == 3)
            type = 1;
        if (type == 2 && !Randomer.Chance(60))
            type = 1;
        var t = type;
        // Animated slots drive the animator with their AnimationIndex, and other slots use the
        // type number.
        if (attack[type - 1] is AttackScriptAnimated)
            t = (attack[type - 1] as AttackScriptAnimated).AnimationIndex;
        animator.SetInteger("Attack", t);
        attackFinished[type - 1] = false;
        while (!attackFinished[type - 1]) {
            yield return 0;
        }
        if (type == 1 && attackParticle)
            attackParticle.Stop();
        // After the animation signals completion, raises OnAttack with the slot's weapon and then
        // runs that slot's attack script to completion.
        OnAttack.Invoke(attack[type - 1].weapon, type, target.gameObject);
        yield return StartCoroutine(attack[type-1].Attack(target));
    }

    private void UNetVersion() {
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        bool flag = false;bool result = base.OnSerialize(writer, forceAll);
        return flag || result;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        base.OnDeserialize(reader, initialState);
    }
}

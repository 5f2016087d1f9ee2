/*
 * Drives a boss golem that builds its own WaveGolem of minion golems. It alternates between
 * kicking minions, attacking the player and refilling the wave. Start lowers the boss to the
 * player's height and plays its arrival. WakeUpBoss creates a three-golem wave and queues Loop.
 * Below 70%, 50% and 30% health, the boss summons, sleeps until no minion is alive and gets up
 * again. After the first of these phases it switches to a four-golem wave. When the boss dies,
 * every living minion is marked dead and has its death event fired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GolemBossAI : AI
{
    private Golem golem;
    private WaveGolem wave;
    public Golem GolemPrefab;
    public bool summon;
    private bool kicked;

    public void Start() {
        ClearAndStop();
        Vector3 pos = transform.position;
        Vector3 pos2 = pos;
        pos2.y = Player.Instance.transform.position.y;
        transform.position = pos2;
        golem = creature as Golem;
        creature.dest.DeathEvent += delegate (Weapon w, Collision c) {
            foreach (Enemy e in wave.Enemies) {
                if (e && !e.dead) {
                    e.enabled = true;
                    e.dead = true;
                    e.DeathEvent.Invoke(w, c);
                    e.OnDeath();
                }
            }
        };
        Add(Sequence(
            Parallel(
                golem.Astroid(pos2, pos, 0.4f),
                Sequence(SetState(EntityState.Starting), creature.WakeUp(0f, 0f), SetState(EntityState.Idle))
            )
        ));
    }

    public void SetCurrentWave(WaveGolem wave) {
        this.wave = wave;
    }

    public void WakeUpBoss() {
        wave = new WaveGolem();
        InitializeWave(3);
        Add(Loop());
    }

    public void InitializeWave(int golems) {
        wave.MaxAlive = golems;
        wave.Enemies = new Enemy[wave.MaxAlive];
        wave.EnemiesPrefab = new GameObject[wave.MaxAlive];
        for (int i = 0; i < wave.EnemiesPrefab.Length; i++) {
            wave.EnemiesPrefab[i] = GolemPrefab.gameObject;
        }
        wave.TargetRadius = 1f;
        // A GolemAI running on this wave waits while its awake count is at least MaxAwake. A value
        // of 0 therefore keeps minions down until Loop raises it to 2 for the sleep phase.
        wave.MaxAwake = 0;
        wave.AttacksMin = 1;
        wave.AttacksMax = 3;
        wave.AttackDelay = 0.2f;
        // This is integer division: 3 golems give 120 degrees and 4 give 90.
        wave.Angle = 360 / wave.MaxAlive;
        wave.AttackSpeed = 1.2f;
        wave.AwakeSpeed = 4;
        // Setting prefabIndex above MaxAlive lets GolemAI.Loop skip its wait for the wave to fill.
        wave.prefabIndex = wave.MaxAlive + 1;
    }

    public int GolemsAwake() {
        int num = 0;
        foreach (Enemy enemy in wave.Enemies) {
            if (enemy && !enemy.dead) {
                Golem golem = enemy.creature as Golem;
                if (golem && !golem.sleeping) {
                    num++;
                }
            }
        }
        return num;
    }

    public int GolemsAlive() {
        int num = 0;
        foreach (Enemy enemy in wave.Enemies) {
            if (enemy && !enemy.dead) {
                Golem golem = enemy.creature as Golem;
                if (golem) {
                    num++;
                }
            }
        }
        return num;
    }

    public int GolemsFallen() {
        int num = 0;
        foreach (Enemy enemy in wave.Enemies) {
            if (enemy && !enemy.dead) {
                Golem g = enemy.creature as Golem;
                if (g && g.fallen) {
                    num++;
                }
            }
        }
        return num;
    }

    public void Summon() {
        summon = true;
    }

    public IEnumerator SpawnGolems() {
        // Only empty or dead slots are filled. The summon animation plays once, before the first
        // such slot, and the coroutine waits there until Summon() sets the flag.
        bool once = true;
        for (int i = 0; i < wave.Enemies.Length; i++) {
            Enemy enemy = wave.Enemies[i];
            if (enemy && !enemy.dead) {
                continue;
            }
            if (once) {
                once = false;
                summon = false;
                creature.animator.SetTrigger("Summon");
                while (!summon) {
                    yield return 0;
                }
                golem.SummonSound.Play();
                yield return new WaitForSeconds(0.5f);
            }
            // Spreads the golems evenly around the parent's forward axis at TargetRadius. With 3
            // golems and an Angle of 120, slots 0 to 2 sit at -120, 0 and 120 degrees. With 4
            // golems and an Angle of 90, they sit at -135, -45, 45 and 135.
            float angle = wave.Angle * i - wave.Angle * (wave.EnemiesPrefab.Length - 1) * 0.5f;
            Vector3 spawnPos = transform.parent.TransformPoint(Quaternion.Euler(0f, angle, 0f) * Vector3.forward * wave.TargetRadius);
            GameObject spawned = Instantiate<GameObject>(wave.EnemiesPrefab[i], spawnPos, Quaternion.LookRotation(Player.Instance.transform.position - spawnPos));
            spawned.transform.parent = transform.parent;
            spawned.transform.localScale = wave.EnemiesPrefab[i].transform.localScale;
            enemy = spawned.GetComponent<Enemy>();
            Chapter.Current.AddEnemy(enemy);
            enemy.RestoreHP();
            // SendMessage reaches any component on the spawned golem that has a SetCurrentWave
            // method and hands it the shared wave.
            enemy.SendMessage("SetCurrentWave", wave, SendMessageOptions.DontRequireReceiver);
            wave.Enemies[i] = enemy;
            yield return new WaitForSeconds(0.3f);
        }
    }

    public IEnumerator Kick() {
        // Clearing kicked first makes Loop's kick loop end in two cases: when the player is more
        // than 30 degrees off the boss's forward, or when no living enemy is within 15 degrees of
        // it. At most one enemy is kicked per call.
        kicked = false;
        if (Vector3.Angle(transform.forward, (Player.Instance.transform.position - transform.position).normalized.ZeroY()) > 30f) {
            yield break;
        }
        foreach (Enemy enemy in Chapter.Current.Enemies) {
            if (enemy && !enemy.dead) {
                if (Vector3.Angle(transform.forward, enemy.transform.position - transform.position) < 15f) {
                    yield return While(golem.Kick(enemy), golem.LookAt(enemy.transform));
                    kicked = true;
                    break;
                }
            }
        }
    }

    public IEnumerator Loop() {
        yield return 0;
        yield return golem.GetUp(1);
        yield return SpawnGolems();
        int ats = 0;
        while (this.gameObject) {
            kicked = true;
            while (kicked) {
                yield return Kick();
                yield return Wait(0.1f);
            }
            yield return While(golem.AttackRandom(Player.Instance.transform), golem.LookAt(Player.Instance.transform));
            // Each threshold fires only once and in order, because ats must match it. With a
            // FullHP of 100, an HP of 65 starts the first phase (ats goes from 0 to 1), and only
            // then does the 50% check apply.
            if (creature.dest.FullHP * 0.7f > creature.dest.HP && ats == 0 || creature.dest.FullHP * 0.5f > creature.dest.HP && ats == 1 || creature.dest.FullHP * 0.3f > creature.dest.HP && ats == 2) {
                yield return SpawnGolems();
                ats++;
                wave.MaxAwake = 2;
                yield return golem.Sleep();
                while (GolemsAlive() > 0) {
                    yield return 0;
                }
                wave.MaxAwake = 0;
                yield return golem.GetUp(1);
                if (ats == 1) {
                    InitializeWave(4);
                }
            }
            // After each attack, while ats is below 3, dead or empty minion slots are refilled.
            if (ats < 3) {
                yield return SpawnGolems();
            }
        }
        yield break;
    }

    public IEnumerator AttackLoop(int attacks, float delay) {
        int i = 0;
        while (i < attacks) {
            yield return While(golem.AttackRandom(Player.Instance.transform), golem.LookAt(Player.Instance.transform));
            yield return Wait(delay);
            i++;
        }
        yield break;
    }
}

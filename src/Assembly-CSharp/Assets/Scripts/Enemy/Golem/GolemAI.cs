/*
 * Runs one golem in a WaveGolem. Start drops the golem in from an offset position while it wakes.
 * Loop waits for the wave to fill, and then MainLoop cycles through getting up, attacking the
 * player and sleeping. SetCurrentWave supplies the wave, which Loop and the counters read. The
 * wave's list of golems is shared, and their awake, alive and fallen counts gate when this golem
 * acts. ArtilleryStarted puts a fallen golem to sleep, and ArtilleryEnded restarts its MainLoop.
 */
using System.Collections;
using UnityEngine;

public class GolemAI : AI
{
    private Golem golem;
    private WaveGolem wave;
    private const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

    public void Start() {
        ClearAndStop();

        Vector3 targetPos = transform.position;
        Vector3 dir = Board.Current.transform.position - Player.Instance.transform.position;
        dir.y = 0f;
        dir.Normalize();
        // Tilts the player-to-board direction by a small random yaw. It then offsets the start
        // position against that direction with a separate random scale on each axis and sets y to
        // the player's height.
        Vector3 pos = Quaternion.Euler(0f, Random.Range(0.234375f, 1.171875f), 0f) * dir;
        pos.Normalize();
        pos.y = Player.Instance.transform.position.y;
        pos.x = targetPos.x - pos.x * Random.Range(2f, 5.078125f);
        pos.z = targetPos.z - pos.z * Random.Range(2f, 5.078125f);

        transform.position = pos;

        golem = creature as Golem;
        Add(Sequence(
            Parallel(
                golem.Astroid(pos, targetPos, 0.4f),
                Sequence(SetState(EntityState.Starting), creature.WakeUp(0f, 0f), SetState(EntityState.Idle))
            ),
            Loop()
        ));
    }

    public void SetCurrentWave(WaveGolem wave) {
        this.wave = wave;
    }

    public int GolemsAwake() {
        int num = 0;
        foreach (Enemy enemy in wave.Enemies) {
            // Destroyed Unity objects test false, so removed slots are skipped along with dead
            // ones.
            if (enemy && !enemy.dead) {
                Golem golem = enemy.creature as Golem;
                if (golem && !golem.sleeping) {
                    num++;
                }
            }
        }
        return num;
    }

    public int GolemsExists() {
        int num = 0;
        foreach (Enemy enemy in wave.Enemies) {
            if (enemy && !enemy.dead) {
                num++;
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

    public void ArtilleryStarted() {
        if (golem.fallen) {
            ClearAndStop();
            Add(golem.Sleep());
        }
    }

    public void ArtilleryEnded() {
        if (golem.fallen) {
            Add(Wait(Random.Range(0.1f, 0.3f)));
            Add(MainLoop());
        }
    }

    public IEnumerator Loop() {
        yield return 0;
        // For example, an AttackSpeed of 1.2 gives 100000 × 1.2 / 256 = 468.75.
        creature.attack[0].weapon.Speed = 100000f * wave.AttackSpeed / ROBOT_FANATASY_CONVERSTATION_RATIO;
        while (wave.prefabIndex < wave.MaxAlive) {
            yield return 0;
            while (GolemsFallen() != GolemsExists()) {
                yield return 0;
            }
        }
        yield return 0;
        yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
        yield return MainLoop();
    }

    public IEnumerator MainLoop() {
        while (!creature.dest.dead) {
            // A MaxAwake of 0 holds every golem here, because the count is never negative.
            while (GolemsAwake() >= wave.MaxAwake) {
                yield return new WaitForSeconds(Random.Range(0.2f, 0.6f));
            }
            golem.sleeping = false;
            yield return golem.GetUp(wave.AwakeSpeed);
            // An AwakeSpeed of 1 or 2 pauses 0.5 s, 3 pauses 0.1 s and 4 yields a zero wait. Any
            // other value goes straight to attacking.
            switch (wave.AwakeSpeed) {
                case 1:
                case 2:
                    yield return Wait(0.5f);
                    break;
                case 3:
                    yield return Wait(0.1f);
                    break;
                case 4:
                    yield return Wait(0f);
                    break;
            }

            // The int overload of Random.Range excludes its upper bound, so the +1 makes
            // AttacksMax reachable. AttacksMin 1 and AttacksMax 3 give 1 to 3 attacks.
            yield return AttackLoop(Random.Range(wave.AttacksMin, wave.AttacksMax + 1), wave.AttackDelay);
            yield return golem.Sleep();
            yield return new WaitForSeconds(Random.Range(0.2f, 0.6f));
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

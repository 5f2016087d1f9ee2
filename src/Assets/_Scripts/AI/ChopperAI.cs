/*
 * Controls a helper chopper summoned by Defend. It flies to a position, then hovers and shoots
 * enemies for a set game time, then flies off and destroys itself. Defend queues three phases in
 * order: Run, a timed Parallel of Float and FindAndDestroy, and GetOut. The AudioSource switches
 * from the start clip to a looping fly clip and finally to a one-shot end clip, through delayed
 * actions.
 */
using UnityEngine;
using System.Collections;

public class ChopperAI : AI {
	public AudioClip startFlySound, flySound, endflySound;

    public void Defend(Vector3 position, Vector3 direciton, float time) {
        // Queued work is cleared only when state is not Default, so a call made in Default keeps
        // any earlier commands.
        if (state != State.Default) {
            ClearAndStop();
        }
		GetComponent<AudioSource> ().Play (startFlySound);
        Add(Wait(1.0f));
		// The looping fly sound starts once the start clip has finished playing.
		this.DelayAction (startFlySound.length, () => {
			GetComponent<AudioSource> ().loop = true;
			GetComponent<AudioSource> ().clip = flySound;
			GetComponent<AudioSource> ().Play ();
		});

        Add(While(creature.Run(position, false, true), creature.LookAt(position)));
        Add(While(WaitGameTime(time), 
            Parallel(
                    Float(),
                    FindAndDestroy(direciton))));
        Add(GetOut());
    }

    
    public IEnumerator GetOut() {
		this.DelayAction (1.5f, () => {
			GetComponent<AudioSource> ().loop = false;
			GetComponent<AudioSource> ().clip = endflySound;
			GetComponent<AudioSource> ().Play ();
		});
        // The heading is flattened toward the player, so the chopper flies 4000 units past the
        // player's side, plays its death and fade, and then removes itself.
        Vector3 dir = (Player.Instance.transform.position - transform.position).normalized;
        dir.y = 0;
        Vector3 pos = transform.position + dir * 4000;
        yield return While(creature.Run(pos, false, true), creature.LookAt(pos));
        yield return While(creature.Dead(1), creature.FadeOut(1));
        Destroy(gameObject);
    }

    public IEnumerator lookAt(Enemy target) {
        // Finishes once the chopper faces the target's centre within 15 degrees, or as soon as the
        // target is null, dead or has a local height of -0.8 or below.
        while(target != null && !target.dead && target.transform.localPosition.y > -0.8
              && Quaternion.Angle(Quaternion.LookRotation((target.creature.center.transform.position - transform.position).normalized),transform.rotation) > 15f)
        {
            yield return 0;
        }
    }

    public IEnumerator Float () {       
        // The drift vector is a tenth of up plus a fifth of right. Each time lerp passes 1, it is
        // wrapped (1.02 becomes -0.02) and both vectors are rotated 180 degrees about world Z.
        // That negates their x and y parts, so the chopper sways back and forth.
        Vector3 up = transform.up / 10f;
        Vector3 right = transform.right / 5f;
        Quaternion q = Quaternion.Euler(0, 0, 180);
        float lerp = 0f, speed = 1f;
        Interpolate.Function ease = Interpolate.Ease(Interpolate.EaseType.EaseInOutQuad);
        while(transform){
            transform.localPosition += Time.deltaTime * speed * (up + right);
            lerp += Time.deltaTime * speed;
            if(lerp > 1)
            {
                lerp = 1 - lerp;
                up = q * up;
                right = q * right;
            }
            yield return 0;
        }
    }

    public IEnumerator FindAndDestroy(Vector3 direciton) {
        creature.SendMessage("Ready");
        while(!creature.dest.dead)
        {
            Enemy target = null;
            Stage stage = GameManager.Instance.CurrentStage;
            if (stage != null) {
                foreach (Chapter level in stage.CurrentLevels) {
                    foreach (Enemy e in level.Enemies) {
                        if (e != null && !e.dead) {
                            // An enemy is a candidate only if its local height is above -0.8 and
                            // the elevation from the chopper is under 65 degrees. The first
                            // candidate found in the stage's current levels is taken.
                            if (e.transform.localPosition.y > -0.8) {
                                Vector3 dir = e.transform.position - transform.position;

                                Vector3 d = e.transform.position;
                                d.y = transform.position.y;
                                d = d - transform.position;
                                d.Normalize();
                                dir.Normalize();
                                if (Vector3.Angle(dir, d) < 65) {
                                    target = e;
                                    break;
                                }
                            }
                        }
                    }
                    if (target != null)
                        break;
                }
            }
            if (target == null) {
                Quaternion q = Quaternion.Euler(0, 45, 0);
                // When no enemy qualifies, the chopper circles its parent, moving 45 degrees of
                // yaw per step while facing the stage centre.
                Vector3 pos = transform.parent.TransformPoint(q * transform.localPosition);
                yield return While(creature.Move(pos, false, true), creature.LookAt(Stage.Current.transform.position));
                continue;
            }
            // The target is attacked repeatedly, turning to face it before each shot, until it
            // dies, drops to -0.8 or below, or its dest is disabled.
            while(target != null && !target.dead && target.transform.localPosition.y > -0.8 && target.creature.dest.enabled)
            {
                yield return While(lookAt(target), creature.LookAt(target.creature.center));
                if(target != null && !target.dead && target.creature.dest.enabled)
                    yield return While(creature.Attack(target.creature.center, 1), creature.LookAt(target.creature.center));
                else
                    break;
            }
            yield return 0;
        }
    }
}

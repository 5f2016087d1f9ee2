/*
 * On start the mageling turns to face the player on the horizontal plane, resets its action queue
 * and queues a single HahaLol run. That run plays the laugh and, while facing the player, runs two
 * branches side by side. One waits for the arcade to empty, or for Duration outside survival mode,
 * then grids out and destroys the object. The other waits for a hit and ends the laugh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagelingAI : AI {
    public AudioClip HahaSound;
    public float Duration = 2f;
    
    public void Start() {
        Vector3 lookAt = Player.Instance.transform.position;
        lookAt.y = transform.position.y;
        transform.LookAt(lookAt);
        ClearAndStop();
        Awake();
        creature.dest.DeathEvent += (w, c) => { if(Particle) Particle.SetActive(false); };
        creature.dest.HitEvent += (w, c) => { hit = true;};
        Add(loopActions(), false);
    }
    bool hit;

    IEnumerator isHit(){
        // Cleared first so a hit taken before this branch starts does not end it at once.
        hit = false;
        while(!hit){
            yield return 0;
        }
    }

    IEnumerator allDead(){
        Arcade arcade = Chapter.Current as Arcade;
        while(arcade.Monsters()>0){
            yield return 0;
        }
        // Survival mode waits through one more wave: the count must rise above zero and drop back
        // to zero.
        if(arcade is ArcadeSurvival){
            while(arcade.Monsters()<=0){
                yield return 0;
            }
            while(arcade.Monsters()>0){
                yield return 0;
            }
        }
    }

    public IEnumerator KeepHaha(){
        yield break;
    }

    public AudioClip MissSound;

    public IEnumerator HahaLol(){
        if(HahaSound)
            Extender.Play(HahaSound,1);
        creature.animator.SetBool("Jumpy",true);
        if(Chapter.Current is ArcadeSurvival){
            yield return While(Parallel(Sequence(allDead(),gridOut()),Sequence(Parallel(isHit(),KeepHaha()),endHaha())),creature.LookAt(Player.Instance.transform));
        }else {
            yield return While(Parallel(Sequence(FirstEnded(allDead(),Wait(Duration)),gridOut()), Sequence(isHit(),endHaha())),creature.LookAt(Player.Instance.transform));
        }
    }

    IEnumerator gridOut(){
        Extender.Play(MissSound,1);
        creature.dest.enabled = false;
        
        creature.dest.dead = true;
        yield return creature.GridOut(1,true);
        Destroy(gameObject);
    }

    IEnumerator endHaha(){
        yield return Wait(0.3f);
        creature.animator.SetTrigger("EndHaha");
    }

    public IEnumerator loopActions() {
        yield return HahaLol();
    }
}

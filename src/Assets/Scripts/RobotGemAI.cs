/*
 * Moves a robot around the current board until enough hits land on it, then removes it. Start
 * turns it toward the player and runs two coroutines together: AILoop walks waypoints on a circle
 * about the board center, while runIfEmpty waits for the GemDropper's hits to reach ByHits, then
 * swaps in Run, which spawns a puff and destroys the object.
 */
using System.Collections;
using UnityEngine;
using WalkingSim.Components;

public class RobotGemAI : AI {
    
    #region inspector
    public float radius;
    #endregion

    private bool _hit;
    
    // Start is called before the first frame update
    public new void Start() {
        Vector3 pos = Player.Instance.transform.position;
        // Flattening the player position to this height keeps LookAt a pure turn about the
        // vertical axis.
        pos.y = transform.position.y;
        transform.LookAt(pos);

        ClearAndStop();
        base.Awake();
        
        creature.dest.DeathEvent += (_,__) => {
            particle.SetActive(false);
        };
        
        creature.dest.HitEvent += (_, __) => {
            _hit = true;
        };
        
        Add(Parallel(AILoop(), runIfEmpty()));
    }


    private IEnumerator isHit() {
        _hit = false;
        while (!_hit) {
            yield return 0;
        }
    }

    public IEnumerator runIfEmpty() {
        GemDropper gemDropper = gameObject.GetComponent<GemDropper>();
        while (gameObject) {
            if (gemDropper.Hits >= gemDropper.ByHits) {
                break;
            }

            yield return 0;
        }
        ClearAndStop();
        Add(Wait(0.1f));
        Add(Run());
    }
    
    public IEnumerator AILoop() {
        target = (transform.position - Board.Current.transform.position).normalized;
        // A robot exactly at the board center gives a zero vector, so a random horizontal
        // direction is used instead.
        if (target.magnitude < float.Epsilon) {
            target = Random.insideUnitSphere.ZeroY().normalized;
        }
        var center = Board.Current.transform.position;
        target = center + Quaternion.Euler(0, 40, 0) * target * radius;
        var creationTime = Time.time;
        var mover = creature.move as PhysicalMovement;
        while (gameObject) {
            yield return mover.MovementTo(target);
            // Each arrival rotates the offset 20 degrees about Y, and normalizing keeps it at
            // exactly radius, so 18 waypoints make a full circle.
            target = center + (Quaternion.Euler(0, 20, 0) * (target - center)).normalized * radius;
        }

    }
    
    public IEnumerator Run() {
        Instantiate(puffParticle, creature.center.position, puffParticle.transform.localRotation);
        Destroy(gameObject);
        yield break ;
    }
    
    
    public void LateUpdate() {
        Debug.DrawLine(transform.position, target);
    }
}

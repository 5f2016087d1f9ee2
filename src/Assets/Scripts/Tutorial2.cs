/*
 * Tutorial stage built on Chapter1 that adds arrow hazards and hit hints. Every spawned enemy's
 * attack fires an ArrowPrefabHalf arrow, alternating the side of its angle. Begin also starts
 * HPHint, which starts GODLIKE. Both loop once per frame until End sets ended and stops all
 * coroutines. HPHint shows YouGotHit after every third HP loss, while GODLIKE keeps the player's
 * HP from staying below 20.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial2 : Chapter1
{
    public WindowGUI YouGotHit;
    public Enemy ArrowPrefabHalf;
    public Enemy ArrowPrefab;
    public float Radius;

    /// <summary>
    /// Set by End so both per-frame loops exit.
    /// </summary>
    private bool ended;

    /// <summary>
    /// Flips between 1 and -1 after each attack so consecutive mini arrows mirror each other.
    /// </summary>
    private int miniDirection = 1;

    public override IEnumerator Begin()
    {
        StartCoroutine(HPHint());
        return base.Begin();
    }

    public override void End(Stage.EndState state)
    {
        // Coroutines stop before the window closes, so an HPHint paused between opening and
        // closing cannot leave it open.
        StopAllCoroutines();
        GUIManager.Instance.CloseWindow(YouGotHit);
        ended = true;
        base.End(state);
    }

    public override GameObject InternalSpawn(Wave w, int entityIndex)
    {
        var spawned = base.InternalSpawn(w, entityIndex);

        // подписываемся на атаку противника против игрока чтобы запустить дополнительную стрелу
        var spawnedCreature = spawned.GetComponent<Enemy>();
        // Spawns without an Enemy component are returned without a subscription.
        if (spawnedCreature != null)
        {
            spawnedCreature.creature.OnAttack += onCreatureAttack;
        }

        return spawned;
    }

    private void onCreatureAttack(Weapon w, int type, GameObject target)
    {
        SpawnMiniArrow(miniDirection);
        miniDirection = -miniDirection;
    }

    /// <summary>
    /// Uses ArrowPrefab's scale, not the half prefab's own. A dirSign of -1 negates the arrow's
    /// Angle. The arrow sits Radius along the horizontal direction from this object to the player,
    /// faces the board's centre horizontally and is lifted 0.01. For example, a player offset of
    /// (3,5,4) gives the direction (0.6,0,0.8), and Radius 10 places it at (6,0,8).
    /// </summary>
    public Enemy SpawnMiniArrow(int dirSign)
    {
        var prefabToSpawn = ArrowPrefabHalf;

        var creature = Instantiate<Enemy>(prefabToSpawn);
        creature.transform.parent = this.transform;
        creature.transform.localScale = ArrowPrefab.transform.localScale;

        var arrow = creature.GetComponent<SmartArrow>();
        if (dirSign == -1) arrow.Angle = -arrow.Angle;

        Vector3 playerPos = GameManager.Instance.Player.transform.position;
        Vector3 avec = playerPos - this.transform.position;
        avec.y = 0; avec.Normalize();
        var radVec = Radius * avec;
        creature.transform.localPosition = Radius * avec;

        Vector3 vec = Board.Current.transform.position - creature.transform.position;
        vec.y = 0; vec.Normalize();
        creature.transform.rotation = Quaternion.LookRotation(vec);
        creature.transform.localPosition += new Vector3(0, 0.01f, 0);

        return creature;
    }

    /// <summary>
    /// Same placement as SpawnMiniArrow without the lift. It clears FinishParticle and TargetPrefab
    /// and sets Once.
    /// </summary>
    public Enemy SpawnArrow()
    {
        var prefabToSpawn = ArrowPrefab;

        var creature = Instantiate<Enemy>(prefabToSpawn);
        creature.transform.parent = this.transform;
        creature.transform.localScale = ArrowPrefab.transform.localScale;

        var arrow = creature.GetComponent<SmartArrow>();
        arrow.FinishParticle = null;
        arrow.Once = true;
        arrow.TargetPrefab = null;

        Vector3 playerPos = GameManager.Instance.Player.transform.position;
        Vector3 avec = playerPos - this.transform.position;
        avec.y = 0; avec.Normalize();
        var radVec = Radius * avec;
        creature.transform.localPosition = Radius * avec;

        Vector3 vec = Board.Current.transform.position - creature.transform.position;
        vec.y = 0; vec.Normalize();
        creature.transform.rotation = Quaternion.LookRotation(vec);

        return creature;
    }

    /// <summary>
    /// Counts HP decreases against the last lower value seen. Several hits during the 3.5 s window
    /// sequence collapse into one count. HP that rises, for example when GODLIKE restores it, is
    /// not recorded, so later losses count only once they drop below the stored value.
    /// </summary>
    public IEnumerator HPHint()
    {
        StartCoroutine(GODLIKE());

        int counter = 0;
        float hp = Player.Instance.HP;

        while (gameObject && !ended) {
            if (hp > Player.Instance.HP) {
                hp = Player.Instance.HP;
                counter++;

                if (counter >= 3)
                {
                    counter = 0;
                    yield return new WaitForSeconds(0.5f);
                    GUIManager.Instance.OpenWindow(YouGotHit);
                    yield return new WaitForSeconds(1.5f);
                    yield return new WaitForSeconds(1.5f);
                    GUIManager.Instance.CloseWindow(YouGotHit);
                }
            }

            yield return 0;
        }
    }

    /// <summary>
    /// Raises HP back to 20 each frame, so damage can still push it lower until the next frame.
    /// </summary>
    public IEnumerator GODLIKE()
    {
        while (gameObject && !ended) {
            if (Player.Instance.HP < 20f)
            {
                Player.Instance.HP = 20f;
            }

            yield return 0;
        }
    }
}

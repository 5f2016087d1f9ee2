/*
 * Spreads a stage's gem budget across the objects carrying this component and throws gems out as a
 * Destroyable object is damaged. Start works out this object's share, `drops`, and subscribes
 * TryDrop to the Destroyable's death event, and to its hit event while it is not yet dead. Each
 * TryDrop turns damage or hit count into a progress ratio, then throws gems until `dropped`
 * reaches that ratio of `drops`. On death it also hides Effect and strips diamond-shader
 * materials. Throw spawns each gem under the stage with a mostly upward random push.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Destroyable))]
public partial class GemDropper : MonoBehaviour
{
    public bool BigGem;
    [HideInInspector]
    public int Hits;
    /// <summary>
    /// -1 means progress comes from lost HP; any other value is the hit count that counts as full
    /// progress.
    /// </summary>
    public int ByHits = -1;
    public float HitDelay = 0.5f;
    int drops;

    int dropped;
    Destroyable dest;

    Stage stage;

    /// <summary>
    /// Makes sure the first TryDrop call yields at least one gem, even when the ratio rounds to
    /// zero or `drops` is 0.
    /// </summary>
    private bool firstDrop = true;

    private float nextHitTime;

    private const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

    public void Start()
    {
        dest = GetComponent<Destroyable>();
        stage = GameManager.Instance.CurrentStage;
        Hits = 0;
        float min = (float)stage.MinGems / stage.MainGem.Currency;
        float max = (float)stage.MaxGems / stage.MainGem.Currency;
        // Example: MinGems 100, MaxGems 200, main gem Currency 10 and 2 droppers give min 10 and
        // max 20. A roll of 15 gives 15 / 2 = 7.5, which truncates to 7 gems for this object.
        drops = stage.GemsDroppers > 0 ? (int)(UnityEngine.Random.Range(min, max) / stage.GemsDroppers) : 0;
        nextHitTime = Time.realtimeSinceStartup;
        dest.DeathEvent += TryDrop;
        dest.HitEvent += (w, c) =>
        {
            if (!dest.dead)
            {
                TryDrop(w, c);
            }
        };

    }

    public void TryDrop(Weapon weapon, Collision collision)
    {
        // A grenade forces full progress: ByHits and Hits become 1, and the Hits++ below makes the
        // ratio 2, which is clamped to 1.
        if (weapon is Granade)
        {
            ByHits = 1;
            Hits = 1;
        }

        float ratio = 1 - (dest.HP / dest.FullHP);
        if (ByHits != -1)
        {
            // Hits that come within HitDelay of the last counted hit are ignored entirely, so they
            // throw no gems.
            if (Time.realtimeSinceStartup < nextHitTime)
                return;
            nextHitTime = Time.realtimeSinceStartup + HitDelay;
            Hits++;

            ratio = (float)Hits / (float)ByHits;
        }

        ratio = Mathf.Clamp(ratio, 0, 1);
        // Rounds to the nearest gem. With Hits 2, ByHits 4 and drops 7, this is (int)(0.5 * 7 +
        // 0.5) = 4.
        var targateDrops = (int)((ratio * drops) + 0.5f);
        if (firstDrop)
        {
            firstDrop = false;
            if (targateDrops < 1)
            {
                targateDrops = 1;
            }
        }

        Vector3 dir = Vector3.zero;
        if (weapon)
        {
            dir = weapon.transform.forward;
            dir.y = 0;
        }

        DebugEx.Log("TryDrop", ratio, dropped, targateDrops);

        // A big gem is a single reward that only comes out at death, with a weaker throw. Small
        // gems catch up to the target count on each call.
        if (BigGem)
        {
            if(dest.dead)
                Throw(stage.BigGem.gameObject, dir, 0.7f);
        }
        else
        {

            while (dropped < targateDrops)
            {
                Throw(stage.MainGem.gameObject, dir);
                dropped++;
            }
        }

        if (dest.dead)
        {
            if (Effect)
            {
                Effect.SetActive(false);
            }

            foreach (var rendrer in GetComponentsInChildren<Renderer>())
            {
                if(!rendrer)
                    continue;
                var match = new List<Material>(rendrer.materials.Length);
                for (int i = 0; i < rendrer.materials.Length; i++)
                {
                    var mat = rendrer.materials[i];
                    // Keeps every material whose shader name does not contain "diamond",
                    // case-insensitively. The filtered array is then assigned back to the
                    // renderer.
                    if (!mat.shader.name.ToLower().Contains("diamond"))
                    {
                        match.Add(rendrer.materials[i]);
                    }
                }
                rendrer.materials = match.ToArray();
            }
        }
    }

    public void Throw(GameObject prefab, Vector3 extraDir, float force = 1)
    {
        GameObject gem = Instantiate(prefab, transform.position, Quaternion.identity);
        gem.transform.parent = GameManager.Instance.CurrentStage.transform;
        // After parenting to the stage, the gem takes the prefab's own scale relative to the
        // stage.
        gem.transform.localScale = prefab.transform.localScale;
        if (gem.GetComponent<Rigidbody>() == null)
        {
            gem.AddComponent<Rigidbody>();
        }

        gem.GetComponent<Rigidbody>().isKinematic = false;
        gem.GetComponent<Rigidbody>().useGravity = true;

        // Blends 20% of the weapon's flattened forward direction into a random upward vector, then
        // normalizes it. The force applied is between 0.3125 and 0.46875, times `force`.
        var vel = ((extraDir * 0.2f) + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.8f, 1f), Random.Range(-0.2f, 0.2f)));
        vel.Normalize();
        gem.GetComponent<Rigidbody>().AddForce(vel * Random.Range(0.46875f, 0.3125f) * force);
    }
}

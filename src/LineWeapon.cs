/*
 * Draws an instant beam from the weapon to a target point using three LineRenderers: a start cap,
 * a middle span and an end cap. Fire lays out the segments and moves the weapon object itself to
 * the target. When directWeaponHit is set, it also schedules a hit on the Destroyable under the
 * target, using that object's collider nearest the target point. Update then fades every segment's
 * width to zero after fadeDelay, over fadeTime seconds, using the timer that Fire resets. Disable
 * turns off the collider and sends the object back to the pool when DestroyOnHit is set.
 */
using UnityEngine;

public class LineWeapon : Weapon
{
    protected Vector3 targetPoint;
    protected Vector3 startPoint;


    public LineRenderer start;
    public LineRenderer middle;
    public LineRenderer end;
    public float fadeLength = 1.0f;
    public float width = 0.2f;
    public float fadeTime = 0.4f; //in seconds
    public float fadeDelay = 0;

    public bool directWeaponHit;

    private float t;

    /// <summary>
    /// Among the enabled colliders under target that aren't on the ragdollMask layer, returns the
    /// one whose bounds lie closest to targetPoint. It compares squared distances and returns null
    /// if no collider qualifies.
    /// </summary>
    public Collider findClosestCollider(Transform target, Vector3 targetPoint)
    {
        float minimumDistance = float.MaxValue;
        Collider c = null;
        Collider[] group = target.GetComponentsInChildren<Collider>();
        foreach (Collider clr in group)
        {
            if(clr.enabled && clr.gameObject.layer != ragdollMask) { 
                float distance = clr.bounds.SqrDistance(targetPoint);
                if (distance < minimumDistance)
                {
                    minimumDistance = distance;
                    c = clr;
                }
            }
        }
        return c;
    }

    public override void Fire(Transform targetTransform, Vector3 target)
    {
       
        // Resetting t restarts the fade that Update runs.
        t = 0;
        targetPoint = target;
        startPoint = transform.position;
        Vector3 dir = ( targetPoint- startPoint).normalized;
        float distance = (targetPoint - startPoint).magnitude;

        Vector3 oldStartPoint = transform.position;
        // The weapon object moves to the hit point while the start renderer is put back at the
        // muzzle, so the beam still begins at the shooter.
        transform.position = target;
        start.transform.position = oldStartPoint;

        if (directWeaponHit && targetTransform)
        {
            Destroyable dest = Destroyable.GetDestroyable(targetTransform.gameObject);
            if (dest)
            {

                Collider clr = findClosestCollider(dest.transform, target);
                if (clr)
                {
                    // The hit is deferred through DelayFrame instead of being applied during Fire.
                    this.DelayFrame(() =>
                    {
                        Hit(dest, clr, null);
                    });
                  
                }
            }
        }
        // A beam shorter than 2 units is split evenly between the two caps and the middle is
        // hidden. For example, at distance 1.5 the start cap covers 0.75 units and the end cap the
        // last 0.75.
        if (distance < 2f)
        {
            start.useWorldSpace = true;
            start.SetWidth(width, width);
            start.SetVertexCount(2);
            start.SetPosition(0, startPoint);
            start.SetPosition(1, startPoint + dir * distance / 2);
            middle.useWorldSpace = true;
            middle.SetWidth(0, 0);
            middle.SetVertexCount(0);
            end.useWorldSpace = true;
            end.SetWidth(width, width);
            end.SetVertexCount(2);
            end.SetPosition(0, targetPoint - dir * distance / 2);
            end.SetPosition(1, targetPoint);
        }
        else
        {
            start.useWorldSpace = true;
            start.SetWidth(width, width);
            start.SetVertexCount(2);
            start.SetPosition(0, startPoint);
            // Longer beams get fadeLength-long caps at each end, and the middle segment spans the
            // gap between them.
            start.SetPosition(1, startPoint + dir * fadeLength);
            middle.useWorldSpace = true;
            middle.SetWidth(width, width);
            middle.SetVertexCount(2);
            middle.SetPosition(0, startPoint + dir * fadeLength);
            middle.SetPosition(1, targetPoint - dir * fadeLength);
            end.useWorldSpace = true;
            end.SetWidth(width, width);
            end.SetVertexCount(2);
            end.SetPosition(0, targetPoint - dir * fadeLength);
            end.SetPosition(1, targetPoint);
        }

        
    }



    public override void Disable()
    {
        // Clears disableNext, turns off the collider so the beam stops registering hits, and
        // returns the object to the pool only when DestroyOnHit is set.
        disableNext = false;
        GetComponent<Collider>().enabled = false;
        if (DestroyOnHit)
        {
            PoolManager.Recycle(this.gameObject, true);
        }
    }

    public void Update()
    {
        if (t > fadeDelay)
        {
            float localT = t - fadeDelay;
            if (localT < fadeTime)
            {
                // Width shrinks linearly from its full value. With width 0.2 and fadeTime 0.4,
                // localT 0.1 gives 0.15. The local variable shadows the field, so this.width holds
                // the full width.
                float width = (1 - (localT / fadeTime)) * this.width;
                start.SetWidth(width, width);
                middle.SetWidth(width, width);
                end.SetWidth(width, width);
            }
            else
            {
                start.SetWidth(0, 0);
                middle.SetWidth(0, 0);
                end.SetWidth(0, 0);
            }
        }
        t += Time.deltaTime;
    }

}

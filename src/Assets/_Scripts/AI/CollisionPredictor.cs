using UnityEngine;

// A trigger volume around a covering enemy that notices incoming shots: timeSinceLastCollision is
// the time since a shot of another side last passed through it (the archers stay in cover until
// no shot has come for a while).
public class CollisionPredictor : MonoBehaviour
{
    float lastCollision = float.NegativeInfinity;
    Destroyable owner;

    public float timeSinceLastCollision
    {
        get { return Time.time - lastCollision; }
    }

    public void Awake()
    {
        owner = GetComponentInParent<Destroyable>();
    }

    public void OnTriggerEnter(Collider other)
    {
        OnTriggerStay(other);
    }

    public void OnTriggerStay(Collider other)
    {
        Weapon shot = other.GetComponent<Weapon>();
        if (shot && (owner == null || shot.Side != owner.side))
        {
            lastCollision = Time.time;
        }
    }
}

using UnityEngine;

// The model of a breakable item (pumpkin, poison flask): on break the whole model is hidden and its
// child pieces (rigidbodies) are let loose with an explosion push, as Barrel does with its boards.
// Pieces vanish after a moment unless the breakage stays on the scene.
public class BreakableObject : MonoBehaviour
{
    const float Force = 100000f, Radius = 1000f, PiecesLifeTime = 2f;

    public void triggerBreak(bool stayOnScene)
    {
        Renderer whole = GetComponent<Renderer>();
        if (whole)
        {
            whole.enabled = false;
        }
        Collider body = GetComponent<Collider>();
        if (body)
        {
            body.enabled = false;
        }
        foreach (Rigidbody piece in gameObject.GetComponentsInChildren<Rigidbody>(true))
        {
            if (piece.gameObject == gameObject)
            {
                continue;
            }
            piece.gameObject.SetActive(true);
            piece.isKinematic = false;
            piece.useGravity = true;
            piece.AddExplosionForce(Force, transform.position, Radius);
            if (!stayOnScene)
            {
                Destroy(piece.gameObject, PiecesLifeTime);
            }
        }
    }
}

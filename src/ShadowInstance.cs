using UnityEngine;

// One blob shadow drawn by ShadowManager under a PShadow: it grows to size when added and shrinks
// away at its last position once its owner is gone (t runs 0..1).
public struct ShadowInstance
{
    public PShadow parent;
    public Vector3 size;
    public Vector3 currSize;
    public Vector3 lastPosition;
    public float alpha;
    public float t;

    public ShadowInstance(PShadow parent, Vector3 size, float alpha)
    {
        this.parent = parent;
        this.size = size;
        this.alpha = alpha;
        currSize = Vector3.zero;
        lastPosition = parent ? parent.transform.position : Vector3.zero;
        t = 0f;
    }
}

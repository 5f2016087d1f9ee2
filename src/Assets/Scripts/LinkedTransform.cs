/*
 * Moves this object under the current board at Start while copying its original parent's world
 * position every LateUpdate, stopping once that parent is destroyed.
 */
using UnityEngine;

public class LinkedTransform : MonoBehaviour
{
    private Transform parent;

    private void Start()
    {
        parent = this.transform.parent;
        transform.parent = Board.Current.transform;
    }

    private void LateUpdate()
    {
        if (parent)
        {
            transform.position = parent.transform.position;
        }
    }
}

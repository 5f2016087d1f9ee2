/*
 * Records the world position and rotation at Awake and writes them back every LateUpdate, so moves
 * made earlier in each frame are undone.
 */
using UnityEngine;

public partial class SetFixedTransform : MonoBehaviour {

	public void Awake() {
        position = transform.position;
        rotation = transform.rotation;
    }

    public void LateUpdate() {
        transform.position = position;
        transform.rotation = rotation;
    }
}

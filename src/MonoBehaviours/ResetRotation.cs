/*
 * Forces world rotation to identity every frame, cancelling any parent rotation.
 */
using UnityEngine;

public class ResetRotation : MonoBehaviour
{

    void Update()
    {
        transform.rotation = Quaternion.identity;
    }
}

/*
 * On Awake, reparents itself under the current stage and joins that stage's StageObjects list.
 */
using UnityEngine;

public class StageObject : MonoBehaviour
{
    public GameObject prefab;

    public void Awake()
    {
        transform.parent = Stage.Current.transform;
        Stage.Current.StageObjects.Add(this);
    }
}

using UnityEngine;

public class StageObject : MonoBehaviour
{

    public void Awake()
    {
        transform.parent = Stage.Current.transform;
        Stage.Current.StageObjects.Add(this);
    }
}

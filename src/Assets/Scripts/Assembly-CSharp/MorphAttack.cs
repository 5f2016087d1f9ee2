using UnityEngine;

public class MorphAttack : MonoBehaviour
{
    // Use this for initialization
    public void Start()
    {
        Vector3 target = GameManager.Instance.Player.transform.position;
    }

}

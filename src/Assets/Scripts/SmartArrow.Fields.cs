using UnityEngine;

public partial class SmartArrow
{
    public GameObject BodyPrefab;
    public GameObject HeadPrefab;
    public GameObject TargetPrefab;
    public GameObject FinishParticle;
    public Vector3 center;

    GameObject[] Bodies;
    GameObject[] Heads;
    GameObject target;
    Vector3 forward;
}

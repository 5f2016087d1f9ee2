using System;
using System.Collections.Generic;
using UnityEngine;

// Fields of AttackScript that it and its subclasses use but no part declared.
public partial class AttackScript
{
    public Action<AttackScript, Weapon, Transform, Vector3, Vector3> shotEvent;
    public GameObject Prefab;
    public GameObject Prefab2;
    public GameObject Muzzle;
    protected GameObject muzzleObject;
    protected List<GameObject> muzzleObjects;
}

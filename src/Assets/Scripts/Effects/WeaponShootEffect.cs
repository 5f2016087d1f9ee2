/*
 * Base class for effects tied to a held attack. Awake subscribes the three virtual hooks to
 * HoldAttackScript's first-hold, hold and release events, and subclasses override the ones they
 * need.
 */
using UnityEngine;


[RequireComponent(typeof (HoldAttackScript))]
public class WeaponShootEffect : MonoBehaviour {
    public bool loop;


    public void Awake() {
        HoldAttackScript attackScript = GetComponent<HoldAttackScript>();
        attackScript.OnFirstHold += OnFirstHold;
        attackScript.OnHold += OnHold;
        attackScript.OnRelease += OnRelease;
    }

    public virtual void OnFirstHold() {}

    public virtual void OnHold() {}

    public virtual void OnRelease() {}
}

/*
 * Waits Delay seconds after start, then fires the "Open" trigger on this object's Animator.
 */
using UnityEngine;
using System.Collections;

public class StrikeBombMorph : MonoBehaviour {

    public float Delay;
    public float Speed;
    IEnumerator Start()
    {
        yield return new WaitForSeconds(Delay);
        GetComponent<Animator>().SetTrigger("Open");
    }
}

/*
 * On every enable, restarts the Animator from the start of Idle, fires Open, and uses scale 1 in
 * Basic mode and 1.3 otherwise.
 */
using UnityEngine;


public class OpenEffects : MonoBehaviour {
    void OnEnable()
    {
        GetComponent<Animator>().Play("Idle", -1, 0f);
        GetComponent<Animator>().SetTrigger("Open");
        if (GameModeManager.Mode == GameModeManager.GameMode.Basic)
        {
            transform.localScale = Vector3.one;
        }
        else
        {
            transform.localScale = Vector3.one*1.3f;
        }
    }
}

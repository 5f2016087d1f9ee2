/*
 * While the player stays inside the trigger, spawns Gazer at origin every FireTime seconds;
 * entering restarts the timer, and it also restarts after each interval even when Gazer is unset.
 */
using UnityEngine;

public partial class LavaGayzer : MonoBehaviour {
    public Transform origin;
    public float FireTime;
    private float enterTime = 0;
    public void OnTriggerEnter(Collider other) {
        if (other.gameObject == Player.Instance.gameObject) {
            enterTime = Time.time;
        }        
    }

    public void OnTriggerStay(Collider other) {
        if (other.gameObject == Player.Instance.gameObject) {
            if ((Time.time - enterTime) >= FireTime) {
                if (Gazer) {
                    GameObject.Instantiate(Gazer, origin.position, origin.rotation);
                }
                enterTime = Time.time;
            }
        }
    }
}

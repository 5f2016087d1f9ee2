/*
 * Spins the object around Dir at Speed degrees per second, in scaled or unscaled time, paused
 * while Freeze.On; Start first turns it by StartRot and picks a random speed up to MaxSpeed when
 * MaxSpeed is larger.
 */
using UnityEngine;

public partial class Rotate : MonoBehaviour {
    public float Speed;
    public float MaxSpeed;
    public float StartRot;
    public bool UnscaledTime;

    void Start() {
        transform.Rotate(Dir * StartRot);
        if (MaxSpeed > Speed) {
            Speed = Random.Range(Speed, MaxSpeed);
        }

    }

	void Update () {
        if (!Freeze.On) {
            if(!UnscaledTime) {
			    transform.Rotate(Dir * Speed * Time.deltaTime);	
            } else {
                // Unscaled time keeps it turning when Time.timeScale is 0.
                transform.Rotate(Dir * Speed * Time.unscaledDeltaTime);	
            }
        }			
	}

    public void Stop() {
        enabled = false;
    }
}

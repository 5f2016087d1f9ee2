/*
 * Finds the HoldAttackScript on Start. Each Update returns early in glasses mode, or when a stage
 * is active and the player's first-config weapon is a different script.
 */
using UnityEngine;

public class ShootFOVHolding : MonoBehaviour {
    
	HoldAttackScript hold;
    
	public float inTime;
	public float outTime;
	public float targetFov;
	
	public void Start() {
		hold = GetComponent<HoldAttackScript>();
	}
	
	public void Update() {
		if(Stage.Current && Player.Instance.firstConfig.Weapon != hold)
			return;
		if(GameManager.isGlasses)
			return;
    }
}

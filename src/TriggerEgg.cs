/*
 * Starts the PitStone end sequence through its static instance on Awake.
 */
using UnityEngine;

public class TriggerEgg : MonoBehaviour {
	public void Awake () {
        PitStone.instance.EndScene(); 
	}	
}

/*
 * Redirects a collider's object to the GameObject used for Destroyable lookups.
 */
using UnityEngine;

public class MainTarget : MonoBehaviour {
	public GameObject MainObject;
	
	
}

/*
 * Holds a reference to another Owner; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Owner : MonoBehaviour {
	public Owner owner;
}

/*
 * On Awake, sets each local Euler angle to a random value between the matching components of from
 * and to.
 */
using UnityEngine;

public partial class RandomRotation : MonoBehaviour {

	public void Awake() {
		transform.localEulerAngles = new Vector3(
			UnityEngine.Random.Range(from.x, to.x),
			UnityEngine.Random.Range(from.y, to.y),
			UnityEngine.Random.Range(from.z, to.z)
		);
	}
}

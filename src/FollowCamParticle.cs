/*
 * Each frame places the object 60% of the way from its start position toward the player and turns
 * it to face the player.
 */
using UnityEngine;

public partial class FollowCamParticle : MonoBehaviour
{
	private void Awake()
	{
		this.initPosition = base.transform.position;
	}

	private void Update()
	{
		Vector3 position = Player.Instance.transform.position;
		Vector3 position2 = position * 0.6f + this.initPosition * 0.4f;
		base.transform.position = position2;
		base.transform.LookAt(position);
	}
}

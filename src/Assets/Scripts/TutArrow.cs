/*
 * Tutorial arrow creature that kills itself once the player, measured on the horizontal plane, is
 * within 60 degrees of dir's forward or closer than distance.
 */
using UnityEngine;
using UnityEngine.Networking;
using EntityEnums;
using ConstructorEnums;

public class TutArrow : Creature
{
	public float distance;
	public Transform dir;

	public override void Start()
	{
		transform.LookAt(Board.Current.transform);
		base.Start();
		StartCoroutine(WakeUp(0, 0));
	}

	public void Update()
	{
		var VectorTarget = dir.forward;
		VectorTarget.y = 0;
		var product = Player.Instance.transform.position - dir.position;
		product.y = 0;
		if (!dest.dead)
		{
			if ((Vector3.Angle(VectorTarget, product) < 60) || (product.magnitude < distance))
			{
				dest.Kill();
			}
		}
	}
}

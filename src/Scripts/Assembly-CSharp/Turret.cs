using System.Collections;
using UnityEngine;

// A turret enemy (TurretAI, TurretBossAI): its cannon (CannonLookAt) keeps turning towards Target,
// and it can hide in the ground (Hide), out of reach of shots, until its AI wakes it up again.
public class Turret : Creature
{
	const float HideTime = 0.5f;

	public Transform Target;
	public Transform CannonLookAt;
	public bool IsBoss;

	public void LateUpdate()
	{
		if (Target && CannonLookAt && !dest.dead)
		{
			Quaternion aim = Quaternion.LookRotation(Target.position - CannonLookAt.position);
			CannonLookAt.rotation = Quaternion.Slerp(CannonLookAt.rotation, aim, Time.deltaTime * RotateSpeed);
		}
	}

	public IEnumerator Hide()
	{
		dest.enabled = false;
		WokeUp = false;
		if (animator)
		{
			animator.SetTrigger("Hide");
		}
		yield return new WaitForSeconds(HideTime);
		Disable();
	}
}

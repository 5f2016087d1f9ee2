/*
 * Morphs this object into Target around the point halfway between their collider centers. Each
 * object is put under a temporary holder at that point, so scaling happens about the shared
 * midpoint. Over MorphTime, this object shrinks to 0.01 while Target grows from 0.1 to full size.
 * Afterwards, both objects go back to their original parents and the holders are destroyed.
 */
using System.Collections;
using UnityEngine;

public partial class Morph : MonoBehaviour
{
	public float MorphTime;

	public IEnumerator Start()
	{
		Vector3 middlePoint = (Target.GetComponentInChildren<Collider>().bounds.center + GetComponentInChildren<Collider>().bounds.center) / 2f;
		GameObject myHolder = new GameObject("Middle Morph");
		myHolder.transform.parent = base.transform.parent;
		myHolder.transform.localScale = Vector3.one;
		myHolder.transform.position = middlePoint;
		myHolder.transform.localRotation = Quaternion.identity;
		base.transform.parent = myHolder.transform;
		iTween.ScaleTo(myHolder, Vector3.one * 0.01f, MorphTime);
		if (Particle)
		{
			Object.Instantiate(Particle, middlePoint, Quaternion.identity);
		}
		GameObject targetHolder = new GameObject("Middle Morph");
		targetHolder.transform.parent = Target.transform.parent;
		targetHolder.transform.localScale = Vector3.one;
		targetHolder.transform.position = middlePoint;
		targetHolder.transform.localRotation = Quaternion.identity;
		Target.transform.parent = targetHolder.transform;
		targetHolder.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		iTween.ScaleTo(targetHolder, iTween.Hash("scale", Vector3.one, "time", MorphTime, "delay", 0f));
		yield return new WaitForSeconds(MorphTime);
		// The scale is set to exactly one in case the tween has not fully reached its end.
		targetHolder.transform.localScale = Vector3.one;
		if (Target)
		{
			Target.transform.parent = targetHolder.transform.parent;
		}
		// The checks on Target and this skip reparenting objects destroyed during the morph.
		if (this)
		{
			base.transform.parent = myHolder.transform.parent;
		}
		Object.Destroy(myHolder);
		Object.Destroy(targetHolder);
	}

	public void Update()
	{
	}
}

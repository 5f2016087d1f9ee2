/*
 * After base Awake, places a copy of _floor, when one is set, under the chapter at its origin,
 * keeping the prefab's scale and rotation.
 */
using UnityEngine;

public class DepthChapter : Chapter 
{
	public void Awake()
	{
		base.Awake();
		if(_floor)
		{
			GameObject obj = Instantiate(_floor, transform.position, Quaternion.identity) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localPosition =  Vector3.zero;
			obj.transform.localScale = _floor.transform.localScale;
			obj.transform.localRotation = _floor.transform.localRotation;
		}
	}
}

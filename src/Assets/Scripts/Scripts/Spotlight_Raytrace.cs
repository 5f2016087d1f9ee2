/*
 * Tints the spot marker and the light mesh with myColor at start, then each frame aims the light
 * at the spot with its forward reversed and spins the light mesh at 120 degrees per second.
 */
using UnityEngine;

public partial class Spotlight_Raytrace : MonoBehaviour {
	
	public Transform mySpot;
	public Transform myLight;
	public Color myColor;
	
	void Start ()
	{
		mySpot.GetComponent<Renderer>().material.color = myColor;
		myLightMesh.GetComponent<Renderer>().material.color = myColor;
		
		var inRot = myLight.rotation;
		inRot =  Quaternion.AngleAxis(inRot.z, Vector3.up) *
		        Quaternion.AngleAxis(inRot.x, Vector3.right) *
		        Quaternion.AngleAxis(inRot.y, Vector3.forward);
		myLight.rotation = inRot;
	}
	
	
	void Update ()
	{
		myLight.LookAt(mySpot, Vector3.up); //Aim at target
		myLight.forward *= -1; //flip
		
		myLightMesh.transform.Rotate(0, 0, 120*Time.deltaTime);
	}
}

/*
 * Moves the object back and forth over 5 units along its forward axis using the chosen easing
 * curve, with time bouncing between 0 and 1. Time can pass either end by one frame's delta before
 * it reverses.
 */
using UnityEngine;

public partial class TestEasing : MonoBehaviour {
	public Interpolate.EaseType type; 
	float time = 0;
	Interpolate.Function func;
	bool dirFlag = true;
	void Start(){
		start = transform.position;
		end = transform.position + transform.forward * 5;
		DebugEx.Log(start,end);
		func = Interpolate.Ease(type);

	}

	void Update(){
		transform.position = Interpolate.Ease(func, start, end-start, time, 1) ;
		if(dirFlag)
			time+=Time.deltaTime;
		else
			time-=Time.deltaTime;
		if(((time>1)&&dirFlag) || ((time<0)&&(!dirFlag))){
			dirFlag = !dirFlag;
		}
	}
}

using UnityEngine;
using System.Diagnostics;

public class PerformanceDebug : MonoBehaviour {

	Stopwatch timer = new Stopwatch();

	void Update(){
		timer.Stop();
		Debug.Log(timer.ElapsedMilliseconds);
		timer.Reset();
		timer.Start();
	}    
}

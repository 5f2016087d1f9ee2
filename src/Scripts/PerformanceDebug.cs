/*
 * Each frame, logs the milliseconds since the previous Update, then restarts the stopwatch.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class PerformanceDebug : MonoBehaviour {

	Stopwatch timer = new Stopwatch();

	void Update(){
		timer.Stop();
		Debug.Log(timer.ElapsedMilliseconds);
		timer.Reset();
		timer.Start();
	}    
}

/*
 * Escape quits the app while the GameManager object is inactive. Holding both the R1 and R2
 * presses for two seconds loads scene 0, and R1o or R2o cancels on release.
 */
using UnityEngine;

using System;
using System.Timers;

public class ExitButton : MonoBehaviour {
    bool exit1 = false, exit2 = false;
    public DateTime startedPress;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.Instance.gameObject.active == false) Application.Quit();

        // TimeSpan.Seconds is the seconds component in the range 0 to 59, not TotalSeconds.
        if (DateTime.Now.Subtract(startedPress).Seconds >= 2 && exit1 && exit2) Application.LoadLevel(0);
	}

    public void R1()
    {
        exit1 = true;
        // The timer starts when the second of the two buttons goes down.
        if (exit2 && exit1) startedPress = System.DateTime.Now;

    }

    public void R2()
    {
        exit2 = true;
        if (exit2 && exit1) startedPress = System.DateTime.Now;
    }

    public void R1o()
    {
        exit1 = false;
    }

    public void R2o()
    {
        exit2 = false;
    }
}

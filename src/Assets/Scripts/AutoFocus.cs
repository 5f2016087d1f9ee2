/*
 * Coroutine that runs while its GameObject exists and waits two seconds per pass. Whenever nothing
 * is tracked and the game is ready to start, it triggers a Vuforia autofocus, so focus keeps being
 * retried until tracking resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoFocus : MonoBehaviour {
	
	IEnumerator Start () {
        
        while (gameObject)
        {
            if (GameManager.Tracked())
            {
                yield return new WaitForSeconds(2f);
            }
            else
            {

                if (GameManager.Instance.readyToStart)
                {
                    Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
                }
                yield return new WaitForSeconds(2f);
            }
        }
	}
}

/*
 * Watches User.Current.Gems every frame and pops up a hint with the running change in the
 * direction set by Up. Each new change restarts a four-second Fade that hides the hint and resets
 * the total. A drop of three or more ends the watch after a short pause.
 */
using System.Collections;
using UnityEngine;

public class GemHintGUI : MonoBehaviour
{
    public UILabel GemLabel;
    public bool Up = true;
    public int Jumps = 1;
    private int counter;

    public void Start()
    {
        base.StartCoroutine(this.Listen());
    }
	
	public IEnumerator Listen()
	{
		int gems = User.Current.Gems;
        // Fade is started by name so that StopCoroutine("Fade") below can stop it. StopCoroutine
        // with a string only stops coroutines that were started with a string.
        base.StartCoroutine("Fade");
		while (this.gameObject)
		{
            // Only changes in the chosen direction count. With Up set, a spend is ignored, but the
            // baseline still moves to the new value at the end of the frame.
            if (Up ? (gems < User.Current.Gems) : (gems > User.Current.Gems))
            {
                counter += User.Current.Gems - gems;
                if (counter != 0)
                {
                    this.GetComponent<WindowGUI>().Show();
                    StopCoroutine("Fade");
                    StartCoroutine("Fade");
                    // The shown amount is counter rounded toward zero to a multiple of Jumps, so
                    // Jumps must not be 0. For example, Jumps 5 and counter 12 give 12/5*5 = 10,
                    // shown as "+10". With counter -7 and Jumps 1, "7" goes into the Hint_Cost2
                    // text.
                    if (counter > 0)
                        this.GemLabel.text = "+" + ((counter/this.Jumps)*this.Jumps ).ToString();
                    else
                        this.GemLabel.text = Localization.Get("Hint_Cost2", new string[] { Mathf.Abs((counter/this.Jumps)*this.Jumps).ToString() });
                }
                // Only possible with Up off, because with Up on counter only grows. The hint stays
                // visible for 1.5 seconds, then hides, and the coroutine ends for good.
                if (counter <= -3)
                {
                    StopCoroutine("Fade");
                    yield return new WaitForSeconds(1.5f);
                    this.GetComponent<InOutWindowGUI>().Hide(null, false);
                    yield break;
                }
            }
			gems = User.Current.Gems;
            yield return 0;
		}
        yield break;
	}

    /// <summary>
    /// Runs four seconds after the last change because every change restarts it. Resetting counter
    /// makes the next change start a new total.
    /// </summary>
    public IEnumerator Fade()
    {
        yield return new WaitForSeconds(4f);
        this.GetComponent<InOutWindowGUI>().Hide(null, false);
        counter = 0;
        yield break;
    }
}

/*
 * On enable, turns the label's typewriter effect off for right-to-left text; otherwise turns it on
 * and shifts the label left by half its printed width.
 */
using UnityEngine;

public class FixScannerLabel : MonoBehaviour 
{
    void OnEnable()
    {
        if(Localization.isRTL)
        {
            GetComponent<TypewriterEffect>().enabled = false;
        }
        else
        {
            GetComponent<TypewriterEffect>().enabled = true;
            Vector3 pos = this.transform.localPosition;
            // For example, a printed width of 300 puts the label at x = -150, centring the
            // finished text on the parent.
            pos.x = -(GetComponent<UILabel>().printedSize/2).x;
            this.transform.localPosition = pos;
        }
    }
}

/*
 * Keeps a label's text in upper case by rewriting it whenever the label reports a change.
 */
using UnityEngine;
[RequireComponent(typeof(UILabel))]
public class UpperCase : MonoBehaviour
{
    UILabel label;
    string lastString = string.Empty;
    public void Awake()
    {   
        label = GetComponent<UILabel>();
        label.onChange += () =>
        {
            // Skips the rewrite when the text already equals the last upper-cased value written,
            // so setting it again does no further work.
            if(label.text != lastString)
            {
                lastString = label.text.ToUpper();
                label.text = lastString;
            }
        };
    }
}

/*
 * Holds a hint label; ChangeHint replaces its text with the given string.
 */
using UnityEngine;

public class HintGUI : MonoBehaviour
{
    public UILabel hintLabel;
    public string hintMessage;
    public float loadingTime;
    public bool isVideo;

    public void Start()
    {
    }

    public void ChangeHint(string text)
    {
        this.hintLabel.text = text;
    }
}

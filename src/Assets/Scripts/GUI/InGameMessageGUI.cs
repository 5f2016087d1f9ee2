/*
 * A message window whose Animator gets its Close flag from OutAnimation when it starts.
 */
using UnityEngine;

public class InGameMessageGUI : InOutWindowGUI
{
    public bool OutAnimation = true;

    public void Start()
    {
        base.GetComponent<Animator>().SetBool("Close", OutAnimation);
    }
}

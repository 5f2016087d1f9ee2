/*
 * Check always returns false, so Update calls Hide every frame and Click does nothing.
 */
using UnityEngine;

public class AmmoPopupGUI : PopupGUI
{
    public void Update()
    {
        if (Check())
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public override bool Check()
    {
        return false;
    }

    public override void Click()
    {
    }
}

/*
 * A popup that each frame shows itself while the player's HP is under 20 and hides itself
 * otherwise.
 */
using UnityEngine;

public class HPPopupGUI : PopupGUI
{
    public void Update()
    {
        if (this.Check())
        {
            this.Show();
        }
        else
        {
            this.Hide();
        }
    }

    public override bool Check()
    {
        return GameManager.Instance.Player.HP < 20f;
    }

    public override void Click()
    {
    }
}

using UnityEngine;

// The revival window GameManager.ShowRevival opens when the player dies with gems enough for the revive cost: pay and
// play on (the player restored, the stage told OnRevival, the network player revived), or give up and lose as
// ShowRevival does when the gems are too few.
public class RevivalGUI : InOutWindowGUI
{
    public void Revive()
    {
        User.Current.Gems -= PowerManager.GetReviveCost(GameManager.Instance.selectedGame);
        Player.Instance.Reset();
        if (GameManager.Instance.IsMultiplayer())
        {
            NetworkPlayer.Instance.Revived();
        }
        Stage.Current.BroadcastMessage("OnRevival", SendMessageOptions.DontRequireReceiver);
        Close();
    }

    public void GiveUp()
    {
        Close();
        if (GameManager.Instance.IsMultiplayer())
        {
            NetworkPlayer.Instance.CallCmdMatchEnded(null);
        }
        else
        {
            Stage.Current.End(Stage.EndState.Lose);
        }
    }
}

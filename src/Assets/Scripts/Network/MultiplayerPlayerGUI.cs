/*
 * Shows one score row for a NetworkPlayer, with name and kills, colored green when that player
 * strictly leads and blue otherwise. Setup activates the row, which triggers OnEnable, then binds
 * the player and refreshes it again.
 */
using UnityEngine;

public class MultiplayerPlayerGUI : MonoBehaviour 
{
    public NetworkPlayer player;
    public UILabel name;
    public UILabel score;

    int oldScore;

    public void Setup(NetworkPlayer player)
    {
        gameObject.SetActive(true);
        this.player = player;
        UpdateScore();
    }

    public void OnEnable()
    {
        UpdateScore();
    }

    public void UpdateScore()
    {
        // Guards the OnEnable refresh that can run before any player is bound.
        if (!player) return;

        bool top = true;

        // A tie counts as not top, so tied leaders both show blue.
        foreach (var ply in NetworkPlayer.players)
            if (ply != player && ply.kills >= player.kills)
            { top = false; break; }

        if (top)
            score.color = new Color(0f, 1f, 0.5f);
        else
            score.color = new Color(0.0f, 0.83f, 1.0f);

        // The pulse restarts on every refresh, even when the score is unchanged.
        score.GetComponent<TweenScale>().ResetAndPlay(true, true, true);
        score.text = player.kills.ToString();
        name.color = score.color;
        name.text = player.playerName;
    }
}

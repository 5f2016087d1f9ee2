/*
 * Holds the picture, name, score, number and high-score widgets of one leaderboard row.
 */
using UnityEngine;

public class LeaderBoardItemGUI : MonoBehaviour
{
    public UITexture PlayerPic;
    public UILabel PlayerName;
    public UILabel PlayerScore;
    public UIWidget HighScore;
    public UILabel PlayerNum;
}

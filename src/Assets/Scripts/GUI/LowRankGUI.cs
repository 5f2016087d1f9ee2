/*
 * Holds references to an experience bar and two rank widgets; Start does nothing.
 */
using UnityEngine;

public class LowRankGUI : InOutWindowGUI
{
    public UISprite ExpBar;

    public RankGUI CurrentRank;
    public RankGUI StageRank;

	public void Start () 
    {
	
	}
}

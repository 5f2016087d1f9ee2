using UnityEngine;

public partial class ScoreRewarder
{
    public GameObject Score;
    public GameObject ScoreRed;
    public GameObject Combo3;
    public GameObject Combo4;
    public GameObject Combo5;
    public GameObject Combo6;
    public GameObject Combo7;
    public GameObject Blitz2;
    public GameObject Blitz3;
    public GameObject Blitz4;
    public GameObject Blitz5;
    public GameObject Blitz6;
    public GameObject Blitz7;
    public GameObject MissedPopup;
    public GameObject MissedEffect;
    public GameObject MissedEffect2;
}

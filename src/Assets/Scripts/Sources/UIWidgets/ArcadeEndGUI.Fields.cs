using UnityEngine;

// Fields of ArcadeEndGUI that its code uses but no part declared.
public partial class ArcadeEndGUI
{
    public GameObject Bar1Particle;
    public GameObject Bar2Particle;
    public GameObject Bar3Particle;
    public GameObject ScoreParticle;
    public GameObject NewRankLock;
    public GameObject NewRankParticle;
    public GameObject RankUI;
    public GameObject LastRankUI;
}

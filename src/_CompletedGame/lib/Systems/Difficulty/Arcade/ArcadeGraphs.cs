/*
 * Holds the tuning curves that Arcade evaluates after mapping elapsed time through its GameGraph.
 */
using UnityEngine;

public class ArcadeGraphs : MonoBehaviour {
    public int MaxDifficulty;
    public AnimationCurve Monsters = new AnimationCurve();
    public AnimationCurve WaveDelay = new AnimationCurve();
    public AnimationCurve CloseChance = new AnimationCurve();
    public AnimationCurve AwakeDelay = new AnimationCurve();
}

/*
 * Counts scaled play time while the game is in Battle and Freeze is off, and exposes it through
 * static properties that read the single Instance set in Awake. TimeLeft is TimeLimit minus the
 * elapsed time, and assigning TimeLeft rewrites the elapsed time.
 */
using UnityEngine;

public class GameTime : MonoBehaviour
{
    private float timePlayed = 0;
    public static float TimeLimit;
    public UILabel TimeUI;
    public static float Scale = 1;
    public static float TimeLeft
    {
        get { return TimeLimit - TimePassed;}
        set { Instance.timePlayed = TimeLimit - value; }
    }

    public static float TimePassed
    {
        get { return Instance.timePlayed; }
        set { Instance.timePlayed = value; }
    }

    void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        
        if (GameManager.State == GameState.Battle && ! Freeze.On)
        {
            timePlayed += deltaTime * Scale;
        }
    }

    public static GameTime Instance;
}

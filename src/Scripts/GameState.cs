// GameManager.State: the phase of the running game.
public enum GameState
{
    WaitingForBoard,
    Starting,
    Battle,
    Pause,
    Ending,
    Win,
    Lose
}

// The game chosen in GameSelectGUI; saved and sent to the server as an int.
public enum GameID
{
	Robots,
	Fantasy
}

// The old name of GameID, still used in a comparison with GameManager.selectedGame (an enum of another type would not compare).
public static class Game
{
	public const GameID Fantasy = GameID.Fantasy;
}

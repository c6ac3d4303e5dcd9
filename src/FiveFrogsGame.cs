/// <summary>
/// Tables of the Five Frogs game.
/// </summary>
public static class FiveFrogsGame
{
	// Free games won with each mystery choice, by choice index.
	public static readonly int[] FREE_GAMES_GROUP = { 20, 15, 10, 8, 5 };
}

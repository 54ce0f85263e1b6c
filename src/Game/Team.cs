namespace Game {
	/// <summary>Team ids: the player is Blue (0), the left column of the results.</summary>
	public enum Team {
		Blue = 0,
		Red = 1
	}
}

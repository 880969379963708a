/// <summary>
/// The two game phases: a round being played, and a round over.
/// </summary>
public enum GAME_STATE
{
	PLAY,
	OVER,
}

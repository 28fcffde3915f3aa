/// <summary>
/// Path-walking bot variant whose GetBotColor override always returns red.
/// </summary>
public class BotWalkerOnPathRed : BotWalkerOnPath
{
	protected override EnemyBot.Color GetBotColor()
	{
		return EnemyBot.Color.RED;
	}
}

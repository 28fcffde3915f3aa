/// <summary>
/// Path-walking bot variant whose GetBotColor override always returns blue.
/// </summary>
public class BotWalkerOnPathBlue : BotWalkerOnPath
{
	protected override EnemyBot.Color GetBotColor()
	{
		return EnemyBot.Color.BLUE;
	}
} 

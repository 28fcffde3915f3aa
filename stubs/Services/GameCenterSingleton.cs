// Stand-in for the iOS Game Center plug-in's singleton (plain: there is no Game Center here, nobody signs in).
using UnityEngine;

public class GameCenterSingleton
{
	static GameCenterSingleton instance;

	// The plug-in makes its singleton on first use and starts the Game Center sign-in.
	public static GameCenterSingleton Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameCenterSingleton();
				Debug.Log("[GameCenter] not available on this platform");
			}
			return instance;
		}
	}
}

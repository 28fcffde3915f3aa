/*
 * Forwards showFlags to every Flag in the array, and plays the crowd cheer and number animation
 * once, on the first Update after CanPlayEffect is set true while the camera is not on the other
 * screen.
 */
using UnityEngine;

public class FlagController : MonoBehaviour
{
	public Flag[] flags;

	public AnimatedElement numberAnim;

	private bool canPlayEffect = false;
	private bool playedEffect = false;

	private GameCamera cachedGameCamera;

	public bool CanPlayEffect
	{
		set
		{
			this.canPlayEffect = value;
		}
	}

	// Use this for initialization
	void Start ()
	{
		cachedGameCamera = Camera.main.GetComponent<GameCamera>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!cachedGameCamera.isOnOtherScreen() && !playedEffect && canPlayEffect)
		{
			SoundManager.instance.playSound ("crowd_cup_cheer", 0.8f, false, 1f);
			numberAnim.start();
			playedEffect = true;
			canPlayEffect = false;
		}
	}

	public void showFlags()
	{
		for (int i = 0; i < flags.Length; i++)
		{
			flags[i].showFlag();
		}
	}
}

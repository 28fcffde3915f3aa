/*
 * Offers a continue when the run ends: continuing hides the pop-up and resumes the level, while
 * closing plays the transition and then loads the End Screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ContinuePopUp : MonoBehaviour {

	public IngameUI ui;
	public Level level;
	protected bool shouldRestart;
	public ContinuePopUp(){}

	protected GameObject spawnedEnemies;

	private void Start() {
		spawnedEnemies = GameObject.Find("SpawnedEnemies");
	}

	void Update () 
	{
		if (shouldRestart) {
			if (ui.transition.IsFinished ()) {
				// Time.timeScale carries across scene loads, so it is reset to normal before the
				// End Screen loads.
				Time.timeScale = 1.0f;
				SceneManager.LoadScene ("End Screen");
			}
			return;
		}

	}

	public void CloseClicked() {
		ui.transition.SetState (Transition.State.In);
		shouldRestart = true;
	}

	public void ContinueClicked()
	{
		gameObject.SetActive (false);
		level.Continue ();

	}
}

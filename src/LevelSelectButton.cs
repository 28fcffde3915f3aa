/*
 * Level-select button that needs two clicks to start a level: the first selects it, shrinks the
 * other buttons' backgrounds and fades out their ticks, and the second seeds the enemy and level
 * RNGs from this button's seed and loads the level scene. Update fades the tick toward full alpha
 * while selected and toward zero otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectButton : MonoBehaviour
{

	public enum LEVEL_WORLD_TYPE
	{
		NORMAL
	}

	// info
	public int buttonIndex;

	// components
	public ButtonBackground background;
	public TextComponentImage text;
	public TextComponentImage textday;
	public Image tick;

	// images
	public Sprite[] buttonImages;
	private string[] levelNames = new string[] {"tropical", "castle", "spooky", "magma", "forest" };

	// variables
	protected float currentProgress;
	protected float targetProgress;
	/// <summary>
	/// Selected flag: set by the first click and cleared by fadeOutTick when another button is
	/// picked.
	/// </summary>
	protected bool fadeIn;

	public int seed;
	public int hiScore;
	public LEVEL_WORLD_TYPE world;

	// Use this for initialization
	void Start()
	{
		fadeIn = false;
	}
	
	// Update is called once per frame
	void Update()
	{
		float speed = 0.05f;
		targetProgress = 1;
		if (!fadeIn) {
			targetProgress = 0;
		}

		Color c = tick.color;
		c.a = currentProgress;
		tick.color = c;

		// Moves alpha 0.05 per frame and clamps at the target, so a full fade from 0 to 1 takes 20
		// frames.
		if (currentProgress > targetProgress) {
			currentProgress -= speed;
			if (currentProgress <= targetProgress)
				currentProgress = targetProgress;
		} else if (currentProgress < targetProgress) {
			currentProgress += speed;
			if (currentProgress >= targetProgress)
				currentProgress = targetProgress;
		}
	}

	public void buttonClicked()
	{
        Debug.Log("Button " + buttonIndex + " clicked (" + levelNames[(int)world] + ") seed:" + seed);

		if (fadeIn) {
			Debug.Log("START LEVEL");
			Globals.enemyRNG.initSeed(seed);
			Globals.levelRNG.initSeed(seed);

            Level.LoadLevelScene();
        } else {
			background.clicked();
			fadeIn = true;

			// shrink all other background circles
			LevelSelect.shrinkAllOthersBackgrounds(buttonIndex);

			// fade out the ticks of all other buttons
			for (int i = 0; i < LevelSelect.elements.Count; i++) {
				if (i == buttonIndex)
					continue;

				LevelSelect.elements[i].GetComponent<LevelSelectButton>().fadeOutTick();
			}

		}
	}

	public void fadeOutTick()
	{
		fadeIn = false;
	}

	public void setValues(int _seed, int _hiscore, int _world, string _text, string _daytext)
	{
		seed = _seed;
		hiScore = _hiscore;
		// The world index picks both the button sprite and the logged level name, so it must stay
		// within both buttonImages and levelNames.
		world = (LEVEL_WORLD_TYPE)_world;
		Image im = gameObject.GetComponent<Image>();
		im.sprite = buttonImages[(int)world];

		text.SetText(_text);
		textday.SetText(_daytext);
	}
}

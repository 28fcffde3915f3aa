/*
 * Shows the last played day as a number and turns on the label for its month. On the first Update,
 * it lines the renderer up with the last digit sprite.
 */
using UnityEngine;

public class StartingChunkDate : MonoBehaviour {

	public NumberComponent number;
	public SpriteRenderer renderer;

	public MonthCanvas monthCanvas;

	public Sprite[] monthSprites;
	bool initialised;
	// Use this for initialization
	void Start () {

		number.SetNumber (Globals.lastPlayedDay.Day);
		// DateTime months run 1–12, and the month labels are indexed from 0.
		monthCanvas.ActivateMonthName(Globals.lastPlayedDay.Month - 1);
	}
	
	// Update is called once per frame
	void Update () {
		if (!initialised)
		{
			initialised = true;
			// The position is read from the NumberComponent on this GameObject, after Start has
			// already set the number.
			renderer.transform.position = new Vector3 (GetComponent<NumberComponent> ().sprites[(int)GetComponent<NumberComponent> ().sprites.Count-1].transform.position.x,
				renderer.transform.position.y);
		}
	}
}

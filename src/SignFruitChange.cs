using UnityEngine;

public class SignFruitChange : MonoBehaviour
{
	public Sprite[] fruitSprites;

	private int lastFruitID = -1;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// LastFruitID must index fruitSprites; the sprite changes only when the ID changes.
		if (Player.instance.LastFruitID != lastFruitID) {
			lastFruitID = Player.instance.LastFruitID;
			GetComponent<SpriteRenderer>().sprite = fruitSprites[lastFruitID];
		}
	}
}

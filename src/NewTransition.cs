using UnityEngine;
using DG.Tweening;

public class NewTransition : MonoBehaviour
{

	public GameObject cartridge;

	public int topTargetY;
	public int bottomTargetY;
	public bool goingDown = true;

	// Start is called before the first frame update
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
		if (Input.GetKeyDown(KeyCode.U)) {			
			// Duration is distance divided by 500, so the move runs at 500 units per second
			// whatever the start point.
			transform.DOMoveY(topTargetY, Mathf.Abs( (topTargetY - transform.position.y) / 500 )).OnComplete(showCartridge);
		}

		if (Input.GetKeyDown(KeyCode.J)) {
			transform.DOMoveY(bottomTargetY, Mathf.Abs( (bottomTargetY - transform.position.y) / 500 ));
		}
	}

	/// <summary>
	/// Called when the upward move finishes.
	/// </summary>
	void showCartridge() {
	}
}

using UnityEngine;

public class FruitPrice : MonoBehaviour {
    NumberComponent nc;
    public Color color = Color.white;

	// Use this for initialization
	void Start () {
        nc = GetComponent<NumberComponent>();
        // The price is fixed at 20 and is not read from any data.
        nc.SetNumber(20);
        nc.setColor(color);
	}
	
	// Update is called once per frame
	void Update () {
        
	}
}

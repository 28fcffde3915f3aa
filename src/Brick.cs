using UnityEngine;

//------------------------------------------------
//The duration of the next highlight is controlled via a random number that selects
//an interval between two values(specified)


public class Brick : MonoBehaviour
{
    public float minVal;
	public float maxVal;
	private AnimatedElement ae;	
    // Start is called before the first frame update
    void Start()
    {
        ae = this.GetComponent<AnimatedElement>();
        // Each flash is scheduled a random minVal to maxVal seconds after the previous one, so
        // intervals vary.
        Invoke("animate", Random.Range(minVal, maxVal ) );
    }

    void animate()
    {
        ae.start();
        Invoke("animate", Random.Range(minVal, maxVal ) );
    }

	
}

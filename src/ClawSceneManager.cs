/*
 * Holds static layout constants and the ball list shared with Claw. On Start it spawns a staggered
 * grid of balls as children of this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClawSceneManager : MonoBehaviour {

    public GameObject ballPrefab;
    public static float initialYPosition = -115;
    public static float ballWidth = 34.5f;
    public static float rowHeight = 30.5f;

    public static int numberOfRows = 4;
    public static int maxBallsInRow = 5;

    public static List<GameObject> balls = new List<GameObject>();

    // Use this for initialization
    void Start () {
        generateBalls();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void generateBalls()
    {
        for(int i = 0; i < numberOfRows; i++)
        {
            // Even rows hold maxBallsInRow balls with no offset; odd rows hold one fewer, shifted
            // half a ball width. With 5 and 34.5, even rows sit at -69 to 69 and odd rows at
            // -51.75 to 51.75.
            float maxBalls = maxBallsInRow - 1;
            float offset = ballWidth / 2;
            if(i%2==0)
            {
                maxBalls = maxBallsInRow;
                offset = 0;
            }
            float startPositionX = -Mathf.Floor(maxBalls /2) * ballWidth + offset;
            
            float startPositionY = initialYPosition + i * rowHeight;

            for (int j = 0; j < maxBalls; j++)
            {
                GameObject ball = Instantiate(ballPrefab);
                ball.transform.position = new Vector3(startPositionX + j * ballWidth, startPositionY, 0);
                // Each ball spawns tilted up to 30 degrees either way and joins the static balls
                // list that Claw.findClosestBall scans.
                ball.transform.eulerAngles = new Vector3(0, 0, Random.Range(-30f, 30f));
                ball.transform.SetParent(this.transform);
                balls.Add(ball);
            }
        }
    }
}

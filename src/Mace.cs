/*
 * A swinging or spinning mace made of child objects: a peg, chain links and a ball spaced 16 units
 * apart, with an optional mirrored second arm. Each physics step computes an angle, rotates the
 * full arm vector by it, and spreads the elements evenly from offset to the tip. progress is the
 * angle parameter, advanced by angularSpeed degrees per step.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mace : MonoBehaviour
{
    public int chainLengthInTiles;

    public GameObject pegPrefab;
    public GameObject chainPrefab;
    public GameObject ballPrefab;

    public bool doubleMace;
    public bool circularMovement;

    private List<GameObject> elements = new List<GameObject>();
    private List<GameObject> elements2 = new List<GameObject>();

    public float progress;
    
    public Vector3 offset = Vector3.zero;
    public float amplitude = 90f;
    public float angularSpeed = 1.0f;

    void Start ()
    {
        elements.Clear();
        elements2.Clear();

        // The first of these chainLengthInTiles elements is the peg; the ball is then added at the
        // far end, so the list holds chainLengthInTiles + 1 items.
        for(int i = 0; i < chainLengthInTiles; i++)
        {
            GameObject go = Instantiate(i == 0 ? pegPrefab : chainPrefab);
            go.transform.parent = transform;
            go.transform.localPosition = offset + new Vector3(16 * i, 0.0f);
            elements.Add(go);
        }
        {
            GameObject go = Instantiate(ballPrefab);
            go.transform.parent = transform;
            go.transform.localPosition = offset + new Vector3(chainLengthInTiles * 16f, 0.0f);
            elements.Add(go);
        }

        if (doubleMace)
        {
            for (int i = 0; i < chainLengthInTiles; i++)
            {
                GameObject go = Instantiate(i == 0 ? pegPrefab : chainPrefab);
                go.transform.parent = transform;
                go.transform.localPosition = offset + new Vector3(-16 * i, 0.0f);
                elements2.Add(go);
            }
            {
                GameObject go = Instantiate(ballPrefab);
                go.transform.parent = transform;
                go.transform.localPosition = offset + new Vector3(-chainLengthInTiles * 16f, 0.0f);
                elements2.Add(go);
            }
        }
    }

	void Update ()
    {   
    }
    private void FixedUpdate()
    {
        // With circularMovement, progress is used directly as the angle, giving full rotation.
        // Otherwise theta swings ±amplitude degrees around -π/2, straight down, following
        // sin(progress).
        float theta = -Mathf.PI / 2.0f;

        if (circularMovement)
        {
            theta = progress;
        }
        else
        {
            theta = -Mathf.PI / 2.0f + (amplitude * Mathf.Deg2Rad) * Mathf.Sin(progress);
        }

        progress += angularSpeed * Mathf.Deg2Rad;

        float cs = Mathf.Cos(theta);
        float sn = Mathf.Sin(theta);

        Vector2 vec = new Vector2(chainLengthInTiles * 16.0f, 0.0f);

        float pX = vec.x * cs - vec.y * sn;
        float pY = vec.x * sn + vec.y * cs;

        // Example: chainLengthInTiles 3 gives 4 elements and a 48-unit arm. At theta -π/2 the arm
        // is (0, -48), so each element sits 16 units below the previous one.
        Vector3 spaceVec = new Vector3(pX / (elements.Count - 1), pY / (elements.Count - 1));

        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].GetComponent<Rigidbody2D>() != null)
            {
                // Elements with a Rigidbody2D are moved with MovePosition to a world position
                // built on transform.position; the others are placed directly in local space.
                elements[i].GetComponent<Rigidbody2D>().MovePosition(transform.position + offset + i * spaceVec);
            }
            else
            {
                elements[i].transform.localPosition = offset + i * spaceVec;
            }
        }

        if (doubleMace)
        {
            cs = Mathf.Cos(theta);
            sn = Mathf.Sin(theta);

            // The second arm uses the negated vector, so it always points opposite the first.
            vec = new Vector2(-chainLengthInTiles * 16.0f, 0.0f);

            pX = vec.x * cs - vec.y * sn;
            pY = vec.x * sn + vec.y * cs;

            spaceVec = new Vector3(pX / (elements2.Count - 1), pY / (elements2.Count - 1));

            for (int i = 0; i < elements2.Count; i++)
            {
                elements2[i].transform.localPosition = offset + i * spaceVec;
            }
        }
    }
}

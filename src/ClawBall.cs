/*
 * Gives each ball a random colour variant and keeps its toy and shine layers upright while the
 * ball body rotates.
 */
using UnityEngine;

public class ClawBall : MonoBehaviour
{

    public Transform back;
    public Transform toy;
    public Transform front;
    public Transform shine;

    public int type;

    public Sprite[] backs;
    public Sprite[] fronts;

    // Use this for initialization
    void Start()
    {
        // One random index picks both the back and the front sprite and is stored in type, so
        // fronts needs at least as many entries as backs.
        int backIndex = Random.Range(0, backs.Length);
        type = backIndex;
        back.GetComponent<SpriteRenderer>().sprite = backs[backIndex];
        front.GetComponent<SpriteRenderer>().sprite = fronts[backIndex];
    }

    // Update is called once per frame
    void Update()
    {

    }

    void FixedUpdate()
    {
        // Resetting world rotation each physics tick undoes the ball's spawn tilt and any physics
        // rotation for these two layers.
        toy.eulerAngles = new Vector3(0, 0, 0);
        shine.eulerAngles = new Vector3(0, 0, 0);
    }
}

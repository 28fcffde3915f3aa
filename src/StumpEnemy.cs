/*
 * A MovingEnemy whose Stumped call hides it and spawns skullPrefab at its position, but only while
 * it is still active.
 */
using UnityEngine;

public class StumpEnemy : MovingEnemy {

    public GameObject skullPrefab;

    void Start() {
    }

    protected override void Update() {
        base.Update();
    }

    public void Stumped() {
        if (gameObject.activeSelf) {
            gameObject.SetActive(false);

            GameObject skull = Instantiate(skullPrefab);
            skull.transform.position = transform.position;
        }
    }
}

/*
 * Plays a one-shot frame animation of effectSprites at effectFPS on its SpriteRenderer, then
 * destroys its GameObject once the animation reports finished.
 */
using UnityEngine;

public class StompEffect : MonoBehaviour {

    public Sprite[] effectSprites;
    public int effectFPS;

    protected SpriteRenderer sr;

    protected FrameAnimation effect = new FrameAnimation();

	void Start () {
        sr = GetComponent<SpriteRenderer>();
        effect.Init(effectSprites, effectFPS, false);
	}

    void Update() {
        effect.UpdateAnimation(sr);

        if (effect.IsFinished()) {
            Destroy(gameObject);
        }
    }
}

/*
 * Shows a fruit sprite picked by type, then on Execute slides it by an offset while fading it out,
 * and destroys the object after a delay.
 */
using UnityEngine;
using DG.Tweening;

public class FadeFruit : MonoBehaviour {

	[Header("Movement & Fade")]
	public Vector2 movePos;
	public float moveTime;
	public AnimationCurve moveCurve;
	public AnimationCurve fadeCurve;

	[Header("Destroy")]
	public float destroyDelayTime;

	[Header("Fruit Sprites")]
	public Sprite[] spriteFruits;

	SpriteRenderer spriteRenderer;
	Fruit.Type currentFruitType = Fruit.Type.NONE;

	void Awake(){
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
	}

	public void Init(Fruit.Type targetFruitType){
		spriteRenderer.sprite = GetSpriteByFruitType(targetFruitType);
	}

	bool IsFruitTypeValid(Fruit.Type fruitType){
		return ((int)fruitType >= 0 && (int)fruitType < 6);
	}

	Sprite GetSpriteByFruitType(Fruit.Type fruitType){
		// Any type outside 0 to 5 falls back to the first sprite, so six sprites are needed for
		// every valid type.
		if(!IsFruitTypeValid(fruitType))
			return spriteFruits[0];

		return spriteFruits[(int)fruitType];
	}

	public void Execute(){
		//move and fade by sequence.
		Sequence s = DOTween.Sequence();
		// Joining both tweens starts them together, so moving and fading run in parallel over
		// moveTime.
		s.Join(transform.DOMove(GetTargetMovePosition(), moveTime).SetEase(moveCurve));
		s.Join(spriteRenderer.DOFade(0, moveTime).SetEase(fadeCurve));
		s.OnComplete(Destroy);
	}

	Vector2 GetTargetMovePosition(){
		// From (1,2) with movePos (0,3), the fruit ends at (1,5).
		return (Vector2)transform.position + movePos;
	}

	void Destroy(){
		GameObject.Destroy(gameObject, destroyDelayTime);
	}
}

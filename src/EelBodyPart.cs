/*
 * Loops its sprites at 15 frames per second and needs at least one. The loop catches up when a
 * slow frame spans several 1/15 s gaps.
 */
using UnityEngine;

public class EelBodyPart : MonoBehaviour {
	
	public Sprite[] sprites;
	private float _t;
	private float _fGap;
	private int _spriteIndex;
	private SpriteRenderer _sr;
	private int fps=15;

	private void Awake () {
		fps=15;
		_fGap=1.0f/fps;
		_t=_fGap;
		_spriteIndex=0;
		_sr=gameObject.GetComponent<SpriteRenderer>();
		_sr.sprite=sprites[_spriteIndex];
	}
	
	private void Update () {
		
		if (sprites.Length <= 1){
			return;
		}
		bool change = false;
		_t -= Time.deltaTime;
		while(_t <= 0){
			_t += _fGap;
			_spriteIndex += 1;
			change = true;
		}
		
		if(change){
			// Any overrun restarts at the first sprite rather than wrapping by the overshoot.
			if(_spriteIndex >= sprites.Length){
				_spriteIndex = 0;
			}
			_sr.sprite = sprites[_spriteIndex];
		}
	}
}

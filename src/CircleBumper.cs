/*
 * Launches the player away from a round bumper's centre by scaling the offset into a velocity,
 * then punches the bumper's scale and shows the hit sprite.
 */
using UnityEngine;
using DG.Tweening;

public class CircleBumper : BaseBumper
{
	private float _maxPlayerVelocityX = 500f;
	private float _bumpToDistRatio = 10f;

	protected override void Start()
	{
		base.Start();
		float size = _spriteRenderer.sprite.bounds.size.x;
		// Bigger sprites get a smaller ratio: width 16 gives 30 and width 32 gives 15, so an
		// offset of half the width always gives 240.
		_bumpToDistRatio = 16f / size * 30;
	}

	public override void StartBounce(Collider2D collider2d, BumperPart.Side side = BumperPart.Side.none)
	{
		base.StartBounce(collider2d, side);

		Vector3 relativePos = collider2d.transform.position - transform.position;

		if (relativePos.y > 0f)
		{
			relativePos.y *= 1.6f;
		}

		Vector2 velocity = _bumpToDistRatio * relativePos;
		// Example at ratio 30: offset (20, 5) becomes (600, 240) after the upward 1.6 boost, and x
		// is clamped to 500.
		velocity.x = Mathf.Clamp(velocity.x, -_maxPlayerVelocityX, _maxPlayerVelocityX);

		Player.instance.GetComponent<Rigidbody2D>().velocity = velocity;
		Player.instance.jumped = true;
		Player.instance.JumpAllowance = Player.instance.MaxJumpAllowance - 1;

		_bounced = true;
        SoundManager.instance.playSound("bumper_hit_2");

        _seq = DOTween.Sequence();
		_seq.Append(targetTweenTransform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.5f, 10, 0.5f));
		_seq.OnComplete(EndBounce);

		_spriteRenderer.sprite = sprites.hit;
		_t = _hitDisplayLength;
	}
}

/*
 * Shared bumper base: caches the child sprite renderer, and Update counts _t down so the hit
 * sprite set by CircleBumper reverts to the normal sprite when time runs out.
 */
using DG.Tweening;
using UnityEngine;

public abstract class BaseBumper : MonoBehaviour
{
	[System.Serializable]
	public struct BumpSprites
	{
		public Sprite normal;
		public Sprite hit;
	}

	public BumpSprites sprites;
	public Transform targetTweenTransform;
	protected Sequence _seq;
	protected bool _bounced;
	protected float _hitDisplayLength = 0.1f;
	protected float _t;
	protected SpriteRenderer _spriteRenderer;

	void Awake()
	{
		_spriteRenderer = GetComponentInChildren<SpriteRenderer>();
	}

	protected virtual void Start()
	{
		DOTween.defaultTimeScaleIndependent = true;
		_bounced = false;
		_spriteRenderer.sprite = sprites.normal;
	}

	void Update()
	{
		if (_t > 0)
		{
			_t -= Time.smoothDeltaTime;
			if (_t <= 0)
			{
				_spriteRenderer.sprite = sprites.normal;
			}
		}
	}

	public virtual void StartBounce(Collider2D collider2d, BumperPart.Side side = BumperPart.Side.none)
	{
		// The && keeps _seq untouched until a bounce has happened; a previous sequence still
		// running is forced to its end before a new one starts.
		if (_bounced && !_seq.IsComplete())
		{
			_seq.Complete();
		}
	}

	protected virtual void EndBounce()
	{
		_bounced = false;
		_spriteRenderer.sprite = sprites.normal;
	}
}

/*
 * Bounces the player off a rectangular bumper. A child BumperColliderOld reports which face was
 * hit, and bumperCollision overwrites the player's velocity for that face, plays a sound, starts a
 * scale punch and swaps to the hit sprite. Two paths restore the normal sprite: the _t countdown
 * in Update after 0.1 seconds, and bounceOver when the punch sequence completes.
 */
using UnityEngine;
using DG.Tweening;

public class BumperBarOld : MonoBehaviour {
  public Sprite norm;
  public Sprite hit;

  private float _t;
  private float _hitDisplayLength = 0.1f;
  private float _bumpForce = 200f;
  private SpriteRenderer _sr;
  private bool _bounced;

  private Sequence seq;


  //===============
  void Start () {
    // Tweens created after this line ignore Time.timeScale.
    DOTween.defaultTimeScaleIndependent = true;
    _sr = gameObject.GetComponent<SpriteRenderer>();
    _sr.sprite = norm;

    float _sprW = _sr.sprite.bounds.size.x;
    _bounced = false;
  }

  //===============
  void Update () {
    if(_t > 0){
      _t -= Time.smoothDeltaTime;

      if(_t <= 0){
        _sr.sprite = norm;
      }
    }
  }

  //===============
  void bounceOver(){
    _bounced = false;
    _sr.sprite = norm;
  }

  //===============
  public void bumperCollision(BumperColliderOld.BumpPlain plain){
    // If the previous punch is still running, Complete jumps it to its end. That fires bounceOver
    // before the new sequence starts, so punches do not stack.
    if(_bounced){
      if(!seq.IsComplete()) seq.Complete();
    }

    Vector3 vel = Player.instance.GetComponent<Rigidbody2D>().velocity;
    Vector3 cVel = Vector3.zero;

    // Only the axes named in each branch are replaced. For example, a top hit sets y to 300 and
    // keeps the player's x. The top_left and top_right planes match no branch here and leave
    // velocity as it was.
    if(plain == BumperColliderOld.BumpPlain.btm){
      vel.y = _bumpForce * -0.5f;
    }else if(plain == BumperColliderOld.BumpPlain.left){
      vel.x = _bumpForce * -1f;
      vel.y = _bumpForce * 0.5f;
    }else if(plain == BumperColliderOld.BumpPlain.right){
      vel.x = _bumpForce * 1f;
      vel.y = _bumpForce * 0.5f;
    }else if(plain == BumperColliderOld.BumpPlain.top){
      vel.y = _bumpForce * 1.5f;
    }

    Player.instance.GetComponent<Rigidbody2D>().velocity = vel;

    Player.instance.jumped = true;
    Player.instance.JumpAllowance = Player.instance.MaxJumpAllowance - 1;
    _bounced = true;
    SoundManager.instance.playSound("bumper_hit_1",0.8f);

    seq = DOTween.Sequence();
    seq.Append(transform.DOPunchScale(new Vector3(0.3f,0.3f,0.3f),0.5f,10,0.5f));
    seq.OnComplete(bounceOver);

    _sr.sprite = hit;
    _t = _hitDisplayLength;
  }
}

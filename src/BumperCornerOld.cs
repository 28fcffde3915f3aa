/*
 * Bounces the player the same way as the bar bumper, but for a corner piece that also handles the
 * two diagonal top faces. Start infers which corner this is from its children's names.
 */
using UnityEngine;
using DG.Tweening;

public class BumperCornerOld : MonoBehaviour {
  public enum CornerType {
    ne,nw,se,sw
  }

  public Sprite norm;
  public Sprite hit;
  private CornerType _type;

  private float _t;
  private float _hitDisplayLength = 0.1f;
  private float _bumpForce = 200f;
  private SpriteRenderer _sr;
  private bool _bounced;

  private Sequence seq;


  //===============
  void Start () {
    DOTween.defaultTimeScaleIndependent = true;
    _sr = gameObject.GetComponent<SpriteRenderer>();
    _sr.sprite = norm;

    _bounced = false;

    // A later matching child overwrites an earlier one. With no match, the type stays ne, the
    // enum's first value.
    for(int i = 0; i < transform.childCount; i++){
      string cn = transform.GetChild(i).name;

      if(cn.Contains("side_left")){
        _type = CornerType.sw;
      }else if(cn.Contains("side_right")){
        _type = CornerType.se;
      }
    }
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
  public void bumperCollision(BumperColliderOld.BumpPlain plain){
    // Completing an unfinished punch fires bounceOver first, so a fast second hit restarts cleanly
    // instead of stacking scale tweens.
    if(_bounced){
      if(!seq.IsComplete()) seq.Complete();
    }

    Vector3 vel = Player.instance.GetComponent<Rigidbody2D>().velocity;
    Vector3 cVel = Vector3.zero;

    cVel.y = 2f;

    if(_type == CornerType.sw){
      cVel.x = 2f;
    }
    if(_type == CornerType.se){
      cVel.x = -2f;
    }

    // A plain top hit matches no branch here and leaves velocity unchanged.
    if(plain == BumperColliderOld.BumpPlain.btm){
      vel.y = _bumpForce * -0.5f;
    }else if(plain == BumperColliderOld.BumpPlain.left){
      vel.x = _bumpForce * -1f;
      vel.y = _bumpForce * 0.5f;
    }else if(plain == BumperColliderOld.BumpPlain.right){
      vel.x = _bumpForce * 1f;
      vel.y = _bumpForce * 0.5f;
    }else if(plain == BumperColliderOld.BumpPlain.top_left){
      vel.x = _bumpForce * -1f;
      vel.y = _bumpForce * 1f;
    }else if(plain == BumperColliderOld.BumpPlain.top_right){
      vel.x = _bumpForce * 1f;
      vel.y = _bumpForce * 1f;
    }

    Player.instance.GetComponent<Rigidbody2D>().velocity = vel;

    Player.instance.jumped = true;
    Player.instance.JumpAllowance = Player.instance.MaxJumpAllowance - 1;
    _bounced = true;
    SoundManager.instance.playSound("bumper_hit_1",0.8f);

    seq = DOTween.Sequence();
    seq.Append(transform.DOPunchScale(new Vector3(0.3f,0.3f,0.3f),0.5f,10,0.5f));
    seq.OnComplete(bounceOver);

    // The hit sprite shows for 0.1 s through the Update countdown. bounceOver also restores the
    // normal sprite when the 0.5 s punch ends.
    _sr.sprite = hit;
    _t = _hitDisplayLength;
  }

  //===============
  void bounceOver(){
    _bounced = false;
    _sr.sprite = norm;
  }
}

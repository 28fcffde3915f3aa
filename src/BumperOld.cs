/*
 * Pushes the player radially away from a round bumper's centre, with speed scaled by distance from
 * the centre and by sprite width. It then punches the scale of target (or of itself), plays a
 * sound and briefly shows the hit sprite.
 */
using UnityEngine;
using DG.Tweening;

public class BumperOld : MonoBehaviour {
  public Transform target;
  public Sprite norm;
  public Sprite hit;

  public SpriteRenderer _sr;
  private float _t;
  private float _bumpToDistRatio = 10f;
  private float _hitDisplayLength = 0.1f;
  
  private bool _bounced;
  private Sequence seq;

  //===============
  void Start(){
    DOTween.defaultTimeScaleIndependent = true;
    _sr.sprite = norm;
    float _sprW = _sr.sprite.bounds.size.x;
    // Narrower sprites get a larger multiplier. For example, a 32-unit wide sprite gives 16/32*40
    // = 20.
    _bumpToDistRatio = 16f/_sprW * 40f;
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
  void OnCollisionEnter2D( Collision2D coll ){
    if(coll.collider.tag == "Player"){
      if(_bounced){
        if(!seq.IsComplete()) seq.Complete();
      }

      // This is the offset from the bumper's centre to the player. Only its upward part is boosted
      // by 1.6. For example, an offset of (10,5) becomes (10,8), which gives a velocity of
      // (200,160) with a ratio of 20.
      Vector3 cVel = coll.collider.transform.position - this.transform.position;
      if( cVel.y > 0 ){ cVel.y *= 1.6f; }

      Player.instance.GetComponent<Rigidbody2D>().velocity = _bumpToDistRatio * cVel;

      Player.instance.jumped = true;
      Player.instance.JumpAllowance = Player.instance.MaxJumpAllowance - 1;
      _bounced = true;
      SoundManager.instance.playSound("bumper_hit_2",0.8f);

      seq = DOTween.Sequence();
      seq.Append(GetTargetTransform().DOPunchScale(new Vector3(0.3f,0.3f,0.3f),0.5f,10,0.5f));
      seq.OnComplete(bounceOver);

      _sr.sprite = hit;
      _t = _hitDisplayLength;
    }
  }

  //========================
  private Transform GetTargetTransform()
  {
  	// Lets the punch scale a separate visual transform. Without one, the bumper itself is scaled.
  	if( target != null )
  	{
  		return target;
  	}
  	return transform;
  }

  //===============
  void bounceOver(){
    _bounced = false;
    _sr.sprite = norm;
  }
}

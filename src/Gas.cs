/*
 * Shows a semi-transparent gas area that calls the player's gasDetected on every frame the player
 * overlaps it. setCollider must be called before Start, or detection stays off.
 */
using UnityEngine;

public class Gas : MonoBehaviour {
  private BoxCollider2D _bc2d;
  private bool _detectPlayer;
  public LayerMask playerMask;
  public float alpha = 0.3f;


  //===================================
  void Start(){
    // _detectPlayer is set only if setCollider already ran. Otherwise Update returns at once.
    if(_bc2d != null){
      _detectPlayer = true;
    }

    SpriteRenderer sr;
    //if has child -> is animated sprite
    if(transform.childCount > 0){
      sr = transform.GetChild(0).GetComponent<SpriteRenderer>();
      AnimatedElement ae = transform.GetChild(0).GetComponent<AnimatedElement>();
      int _i = Mathf.FloorToInt(ae.animationSprites.Count*Random.value);
      ae.animationFPS = 10;
      ae.init();
    }else{
      sr = gameObject.GetComponent<SpriteRenderer>();
    }

    Color c = sr.color;
    c.a = alpha;
    sr.color = c;
  }


  //===================================
  public void setCollider(Vector2 mag){
    _bc2d = gameObject.AddComponent<BoxCollider2D>() as BoxCollider2D;
    _bc2d.isTrigger = true;
    // For example, mag (32,-16) gives an offset of (24,-16) and a size of (44,28).
    _bc2d.offset = new Vector2(mag.x/2 + 8,mag.y/2 - 8);
    _bc2d.size = new Vector2(Mathf.Abs(mag.x) + 12,Mathf.Abs(mag.y) + 12);
  }

  //===================================
  void Update () {
    if(!_detectPlayer)return;

    // No detection happens while the player is dying.
    if(Player.instance.dying) return;

    maskDetection();
  }

  //===================================
  private void maskDetection(){
    // The query box is one unit wider on each side and two units shorter at the top and bottom
    // than the collider.
    Vector2 c1 = new Vector2(_bc2d.bounds.min.x - 1,_bc2d.bounds.min.y + 2);
    Vector2 c2 = new Vector2(_bc2d.bounds.max.x + 1,_bc2d.bounds.max.y - 2);

    Collider2D col = Physics2D.OverlapArea(c1, c2, (int)playerMask);
    if(col != null){
      Player.instance.gasDetected();
    }
  }
}

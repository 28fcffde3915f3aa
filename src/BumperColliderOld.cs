/*
 * Relays a player collision on one face of a bumper to the parent BumperCornerOld or BumperBarOld.
 * The face is tagged with a plane that Start picks once from this GameObject's name.
 */
using UnityEngine;

public class BumperColliderOld : MonoBehaviour {
  public enum BumpPlain {
    btm,left,right,top_right,top_left,top
  }

  public bool isCorner;
  public bool isBar;

  public BumperCornerOld _bc;
  public BumperBarOld _bb;

  private BumpPlain _plain;
  private int _dir;

  //===================================
  void Start () {
    // The parent lookup runs only when the field was not already set in the Inspector.
    if(isCorner && _bc == null){
      _bc = gameObject.GetComponentInParent(typeof(BumperCornerOld)) as BumperCornerOld;
    }else if(isBar && _bb == null){
      _bb = gameObject.GetComponentInParent(typeof(BumperBarOld)) as BumperBarOld;
    }

    // Order matters here. A name such as top_left also contains top, so the specific checks must
    // come before the plain top check. A name matching none of them keeps the default btm.
    if(name.Contains("top_left")){
      _plain = BumpPlain.top_left;
    }else if(name.Contains("top_right")){
      _plain = BumpPlain.top_right;
    }else if(name.Contains("side_left")){
      _plain = BumpPlain.left;
    }else if(name.Contains("side_right")){
      _plain = BumpPlain.right;
    }else if(name.Contains("btm")){
      _plain = BumpPlain.btm;
    }else if(name.Contains("top")){
      _plain = BumpPlain.top;
    }
  }

  //===================================
  void OnCollisionEnter2D(Collision2D col){
    if(col.gameObject.tag == "Player"){
      if(isCorner){
        _bc.bumperCollision(_plain);
      }else if(isBar){
        _bb.bumperCollision(_plain);
      }
    }
  }
}

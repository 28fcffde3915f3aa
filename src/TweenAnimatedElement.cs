/*
 * Plays a full-screen tile transition. generateTiles covers the camera view with a grid of prefab
 * tiles. Each frame, Update steps a counter from start toward end and gives every tile the sprite
 * for the clamped frame. Passing end calls finished, which schedules tile removal and runs the
 * one-shot callback and the OnComplete event.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;


public class TweenAnimatedElement : MonoBehaviour {

  public delegate void finishCallback();
  public List<Sprite> animationSprites;
  public GameObject transitionPrefab;
  public float progress;
  public List<GameObject> objectsToUpdate;
  public bool pushForward;
  public bool destroyOnComplete = true;
  public bool doFadeOnStart;

  private int start;
  private int current;
  private int end;
  public UnityEvent OnComplete;

  public finishCallback callback;

  //===============
  private void Start(){
    if(doFadeOnStart) Play();
  }

  //===============
  public void Play(bool forward = false,bool genTiles=true){
    if(genTiles)generateTiles(7);
    // Ten extra steps past the last frame hold the end sprite before finishing. For example, with
    // 8 sprites, forward runs 0 to 18 and backward runs 18 to 0.
    start = current = forward ? 0:numberOfFrames() + 10;
    end = forward  ? numberOfFrames() + 10 : 0;
    progress = start;
    // Calling Update here applies the first step in the same frame.
    Update();
  }

  //===============
  private void Update(){
    if(start < end){
      // Once current passes end it stops moving, so finished runs once per Play.
      if(current <= end) {
        current++;
        if(current > end) finished();
      }
    }else {
      if(current >= end) {
        current--;
        if(current < end) finished();
      }
    }

    int index = current;
    // Clamping maps the overshoot steps to the first or last sprite.
    if(index < 0 ) index = 0;
    if(index > animationSprites.Count-1 ) index = animationSprites.Count-1;

    for(int i = 0; i < objectsToUpdate.Count; i++){
      objectsToUpdate[i].GetComponent<SpriteRenderer>().sprite = animationSprites[index];
    }
  }

  //===============
  public int numberOfFrames(){
    return animationSprites.Count;
  }
  
  //===============
  public void updateProgress(float p){
    Debug.Log("update progress:" + p);
    progress = p;
  }

  //===============
  public void generateTiles(int index){
    objectsToUpdate.Clear();
    Vector3 min = Camera.main.ViewportToWorldPoint (new Vector3 (0, 0, 0));
    Vector3 max = Camera.main.ViewportToWorldPoint (new Vector3 (1, 1, 0));
    Vector3 size = max - min;
    // Width is fixed at 5 tiles. Height is 2 plus the view height in 64-unit tiles, so a
    // 640-unit-tall view gives 12 rows. hw and hh use integer division (5/2 = 2) to centre the
    // grid on the camera.
    int w = 2 + Mathf.FloorToInt(3.5f);
    int h = 2 + Mathf.FloorToInt(size.y / 64);
    float hw = w / 2;
    float hh = h / 2;

    Vector3 tmp = Camera.main.transform.position + new Vector3(-(hw)*64,(hh)*64,0);
    tmp.z = 0;

    //LADDER
    for(int y = 0; y < h; y++){
      //RIGHT
      for(int x = 0; x < w ; x++){
        GameObject go = Instantiate(transitionPrefab,tmp + new Vector3((x) * 64, -y * 64,pushForward ? -198 : 0),Quaternion.identity) as GameObject;

        go.transform.parent = transform;

        // An index of -1 skips setting an initial sprite. Play passes 7, so animationSprites needs
        // at least 8 entries.
        if(index != -1)go.GetComponent<SpriteRenderer>().sprite = animationSprites[index];

        objectsToUpdate.Add(go);
      }
    }
  }

  //===============
  public void removeTiles(){
    for(int i = objectsToUpdate.Count-1; i >= 0; i--){
      Destroy(objectsToUpdate[i].gameObject);
    }
    objectsToUpdate.Clear();
    // COG input is re-enabled unless the start-up update pop-up is showing.
    if( !UpdateChecker.instance.ShowingPopupOnStart )Globals.canPressCOG = true;
  }

  //===============
  public void finished(){
    if(destroyOnComplete){
	    // true means the 0.5 s removal delay ignores time scale.
	    DOVirtual.DelayedCall(0.5f,removeTiles,true);
    }

      if(callback != null) {
        callback();
        // The callback is cleared after use so it runs once, while OnComplete fires on every
        // finish.
        callback = null;
      }

      if(OnComplete != null){
        OnComplete.Invoke();
      }
  }
}

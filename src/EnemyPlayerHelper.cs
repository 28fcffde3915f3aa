/*
 * Reports whether the player is within maxVerticalDiff vertically and strictly between 0 and
 * maxHorizontalDiff horizontally on the given side.
 */
using UnityEngine;

public class EnemyPlayerHelper : MonoBehaviour {
	public float maxVerticalDiff;
	public float maxHorizontalDiff;
	public bool isPlayerInFront(bool facingRight){
		if(Mathf.Abs(transform.position.y-Player.instance.transform.position.y)<maxVerticalDiff){
			float xdiff=Player.instance.transform.position.x-transform.position.x;
			if(facingRight){
				if(xdiff>0.0f && xdiff<maxHorizontalDiff){
					return true;
				}
			}else{
				if(xdiff<0.0f && xdiff>-maxHorizontalDiff){
					return true;
				}
			}
		}
		return false;
	}
}

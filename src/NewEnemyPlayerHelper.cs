using UnityEngine;

public class NewEnemyPlayerHelper : MonoBehaviour {
	public float maxVerticalDiff;
	public float maxHorizontalDiff;
	/// <summary>
	/// True when the player is within maxVerticalDiff vertically and within maxHorizontalDiff
	/// horizontally on either side, unlike EnemyPlayerHelper.isPlayerInFront, which looks one way.
	/// </summary>
	public bool isPlayerInRange(){
		if(Player.instance==null){
			return false;
		}
		if(Mathf.Abs(transform.position.y-Player.instance.transform.position.y)<maxVerticalDiff){
			if(Mathf.Abs(Player.instance.transform.position.x-transform.position.x)<maxHorizontalDiff){
				return true;
			}
		}
		return false;
	}
}

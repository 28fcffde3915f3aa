using UnityEngine;

/// <summary>
/// Keeps a reference to the player but adds no behaviour of its own.
/// </summary>
public class CloudPlatform : MonoBehaviour
{
  public Player player;

  void Start ()
  {
	
  }

  // Update is called once per frame
  void Update ()
  {
	
  }
}

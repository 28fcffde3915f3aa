/*
 * Holds a reference to another OnConnection, hidden from the Inspector.
 */
using UnityEngine;

public class OnConnection : MonoBehaviour {
  [HideInInspector]
  public OnConnection other;
}

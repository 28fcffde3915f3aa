/*
 * Sets the attached Rigidbody2D's velocity to a fixed vector whenever the component is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class ConstantSpeed : MonoBehaviour {

	public Vector2 m_Speed;
	
	void OnEnable() {
		this.GetComponent<Rigidbody2D>().velocity = m_Speed;
	}
}

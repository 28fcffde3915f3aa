/*
 * Each frame sets this object's local Z rotation to 90 degrees when refTransform's local X scale
 * is exactly 1, else -90.
 */
using UnityEngine;

public class AdjustParticleTransform : MonoBehaviour
{
	public Transform refTransform;
	
	void Update()
	{
		AdjustTransform();
	}

	void AdjustTransform()
	{
		float xRot = refTransform.localScale.x == 1f ? 90f : -90f;
		Vector3 newRot = new Vector3(0f, 0f, xRot);
		transform.localRotation = Quaternion.Euler(newRot);
	}
}

/*
 * Unity component that only holds a reference to a progress bar object.
 */
using UnityEngine;

public class UnlockProgress : MonoBehaviour {

	/// <summary>
	/// Public, so Unity serializes this field and lets it be assigned in the Inspector.
	/// </summary>
	public GameObject progressBar;
}

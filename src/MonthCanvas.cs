/*
 * Shows exactly one month label out of monthNames. It also hides or shows parentGO while the
 * share-screen selfie is taken or cancelled.
 */
using UnityEngine;

public class MonthCanvas : MonoBehaviour {

	public GameObject parentGO;
	public GameObject[] monthNames;

	void OnEnable()
	{
		ShareScreenButton.onPressSelfieEvent += DisableParent;
		ShareScreenButton.onCancelShareEvent += EnableParent;
	}
	void OnDisable()
	{
		ShareScreenButton.onPressSelfieEvent -= DisableParent;
		ShareScreenButton.onCancelShareEvent -= EnableParent;
	}

	void EnableParent()
	{
		parentGO.SetActive (true);
	}
	void DisableParent()
	{
		parentGO.SetActive (false);
	}

	void DeactivateMonthNames()
	{
		for (int i = 0; i < monthNames.Length; i++)
		{
			monthNames [i].SetActive (false);
		}
	}

	/// <summary>
	/// The index is zero-based; StartingChunkDate passes Month - 1. Any index outside monthNames
	/// throws.
	/// </summary>
	public void ActivateMonthName(int monthNameIndex)
	{
		DeactivateMonthNames ();
		monthNames [monthNameIndex].SetActive (true);
	}
}

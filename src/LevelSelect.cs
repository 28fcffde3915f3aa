using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level picker screen: holds its LevelSelectButton children in order, so that a button can reach
/// the others when it is selected.
/// </summary>
public class LevelSelect : MonoBehaviour
{
	public static List<GameObject> elements = new List<GameObject>();

	void Awake()
	{
		// Each button's index is its place in the list
		elements.Clear();
		LevelSelectButton[] buttons = GetComponentsInChildren<LevelSelectButton>();
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].buttonIndex = i;
			elements.Add(buttons[i].gameObject);
		}
	}

	public static void shrinkAllOthersBackgrounds(int buttonIndex)
	{
		for (int i = 0; i < elements.Count; i++) {
			if (i == buttonIndex)
				continue;

			elements[i].GetComponent<LevelSelectButton>().background.shrink();
		}
	}
}

/*
 * Sets the main camera's clear color from an inspector value when the scene starts.
 */
using UnityEngine;

public class BackgroundColor : MonoBehaviour
{
	public Color backgroundColor;

	void Start()
	{
		Camera.main.backgroundColor = backgroundColor;
	}

    void Update()
    {

    }
}

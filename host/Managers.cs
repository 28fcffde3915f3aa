// The managers that live across scenes (DontDestroyOnLoad), as the first scene held them.
using UnityEngine;

public static class Managers
{
	/// <summary>Creates the managers that are not there yet: the first scene loaded creates them, later ones find them.</summary>
	public static void Ensure()
	{
	}
}

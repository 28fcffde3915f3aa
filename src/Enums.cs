/*
 * Three-valued enum (-1, 0, 1) with an extension returning its integer.
 */
using UnityEngine;

public static class Enums 
{

	public enum Value{
		DEFAULT = -1,
		DISABLED=0,
		ENABLED=1
	}

	public static int GetInt( this Value value)
	{
		return (int)value;
	}
}

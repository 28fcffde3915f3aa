/// <summary>
/// Extension method that flips a button State: OFF and ON swap, NONE stays NONE, and any
/// out-of-range value yields NONE.
/// </summary>
public static class UnityUIButton
{
	public enum State
	{
		OFF, ON, NONE
	}

	private static State[] oppositeButtonState = new State[]
	{
		State.ON, State.OFF, State.NONE
	};

	public static State GetOppositeState(this State buttonState)
	{
		int index = (int)buttonState;
		if (index >= oppositeButtonState.Length)
		{
			return State.NONE;
		}
		return oppositeButtonState[index];
	}
}

/// <summary>
/// Which side of the player a heel or a wall check belongs to.
/// </summary>
public enum Side
{
    LEFT,
    RIGHT
}

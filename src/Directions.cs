/// <summary>
/// The four directions of the grid and NONE. The order matters: HomingBlockArrow indexes its
/// rotations by the enum value (NONE, UP, RIGHT, DOWN, LEFT).
/// </summary>
public static class Directions
{
    public enum Direction
    {
        NONE,
        UP,
        RIGHT,
        DOWN,
        LEFT
    }

    public static bool IsHorizontal(Direction direction)
    {
        return direction == Direction.LEFT || direction == Direction.RIGHT;
    }

    public static bool IsVertical(Direction direction)
    {
        return direction == Direction.UP || direction == Direction.DOWN;
    }

    /// <summary>
    /// NONE has no opposite and is returned as it is.
    /// </summary>
    public static Direction GetOpposite(Direction direction)
    {
        switch (direction)
        {
            case Direction.UP:
                return Direction.DOWN;
            case Direction.RIGHT:
                return Direction.LEFT;
            case Direction.DOWN:
                return Direction.UP;
            case Direction.LEFT:
                return Direction.RIGHT;
            default:
                return Direction.NONE;
        }
    }

    /// <summary>
    /// The sign along the direction's own axis: 1 for RIGHT and UP, -1 for LEFT and DOWN, 0 for
    /// NONE. Multiplied with transform.right it gives the facing vector of a walker.
    /// </summary>
    public static int GetOrientationValue(Direction direction)
    {
        switch (direction)
        {
            case Direction.RIGHT:
            case Direction.UP:
                return 1;
            case Direction.LEFT:
            case Direction.DOWN:
                return -1;
            default:
                return 0;
        }
    }
}

/*
 * Extension methods that use a Player.Direction's integer value as an index: 0 gives a left vector
 * and mirrored scale, 1 right and normal scale, 2 a zero vector and zero scale.
 */
using UnityEngine;

public static class FireFruitData
{
    private static Vector2[] dirVector = new Vector2[3]
    {
        Vector3.left,
        Vector3.right,
        Vector3.zero
    };

    private static Vector3[] dirScale = new Vector3[3]
    {
        new Vector3(-1,1,1),
        new Vector3(1,1,1),
        Vector3.zero
    };

    public static Vector3 GetVector(this Player.Direction dir)
    {
        return (Vector3)dirVector[(int)dir];
    }

    public static Vector3 GetScale(this Player.Direction dir)
    {
        return dirScale[(int)dir];
    }
}

/*
 * Declares the mud monster's state enum and the per-state move and rotation speed pair set on
 * MudMonsterOnPath.
 */
using UnityEngine;

public class MudMonster
{
    #region public variables
    public enum State
    {
        NONE, //0

        INITIAL, //1
        DOWN, //2
        EMERGE, //3
        ACTIVE, //4
        UNEMERGE //5
    };

    [System.Serializable]
    public struct StateData
    {
        public int moveSpeed;
        public float rotationSpeed;
    }
    #endregion public variables
}

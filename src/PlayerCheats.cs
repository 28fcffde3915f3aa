using UnityEngine;
using DG.Tweening;

public class PlayerCheats : MonoBehaviour {

    public Player playerReference;

    [Header("PowerUps")]
    public KeyCode invincibleKeyCode = KeyCode.I;
    public KeyCode shieldKeyCode = KeyCode.O;
    public KeyCode goldShieldKeyCode = KeyCode.G;
    public KeyCode petEnemyKeyCode = KeyCode.P;
    public KeyCode petTornadoKeyCode = KeyCode.T;
    public KeyCode ironSuitKeyCode = KeyCode.R;
    public KeyCode magnetKeyCode = KeyCode.M;
    public KeyCode noneKeyCode = KeyCode.N;

    [Header("Fast Travel")]
    public KeyCode nextTrophyKeyCode = KeyCode.UpArrow;
    public KeyCode finishKeyCode = KeyCode.F;

    private void Update ()
    {
#if UNITY_EDITOR
        EditorCheats();
#endif
    }

    private void EditorCheats()
    {
        PowerUps();
        LevelFastTravel();
    }

    private void PowerUps()
    {
        if (Input.GetKeyDown(invincibleKeyCode) && !playerReference.IsInvincible())
        {
            playerReference.triggerPowerUp(Player.Power.invincible);
        }

        if (Input.GetKeyDown(shieldKeyCode) && !playerReference.IsShieldActive())
        {
            playerReference.triggerPowerUp(Player.Power.shield);
        }

        if (Input.GetKeyDown(goldShieldKeyCode))
        {
            playerReference.triggerPowerUp(Player.Power.super_shield);
        }

        if (Input.GetKeyDown(petEnemyKeyCode))
        {
            playerReference.triggerPowerUp(Player.Power.pet_enemy);
        }

        if (Input.GetKeyDown(petTornadoKeyCode))
        {
            playerReference.triggerPowerUp(Player.Power.pet_ice);
        }

        if (Input.GetKeyDown(ironSuitKeyCode))
        {
            playerReference.triggerPowerUp(Player.Power.ironsuit);
        }

        if (Input.GetKeyDown(magnetKeyCode))
        {
            playerReference.triggerPowerUp(Player.Power.magnet);
        }

        if (Input.GetKeyDown(noneKeyCode))
        {
            playerReference.triggerPowerUp(Player.Power.none);
        }
    }

    private void LevelFastTravel()
    {
        if (Input.GetKeyDown(nextTrophyKeyCode))
        {
            playerReference.FastTravelToNextTrophyChunk();
        }

        if (Input.GetKeyDown(finishKeyCode))
        {
            playerReference.FastTravelToFinalTrophyChunk();
        }
    }
}

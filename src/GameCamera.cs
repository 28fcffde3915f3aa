/*
 * Follows the player with eased motion: FixedUpdate moves the camera a fraction of the way toward
 * a height above the player and toward targetX, then applies the optional ceiling from
 * GenericCamera. Update picks targetX from the player's x, choosing one of several 224-wide
 * columns. When the camera crosses x 0 or 224, Update fires a static enter-screen event and
 * retunes music through SoundManager: volume 0.3 and cutoff 1500 on side screens, full volume and
 * 22000 in the centre. deltaScreen carries the previous frame's isOnOtherScreen result.
 */
using DG.Tweening;
using UnityEngine;

public class GameCamera : GenericCamera
{
    public Player player;
    /// <summary>
    /// Static, so other code can read the last vertical gap from camera to player without holding a
    /// reference.
    /// </summary>
    public static float distanceToPlayer;
    bool deltaScreen = false;

    GameObject baseLevel;
    Level.Screen currentScreen;

    public float rightEdge = 224f;
    public float minHeight = 200f;
    public float maxHeight = 30f;
    public float offset = 40f;
    public float startOffset = 60f;
    public float targetX = 112f;

    bool ignoreMovement = true;

    public void enableMovement()
    {
        ignoreMovement = false;
    }

    void FixedUpdate()
    {
        if (baseLevel == null)
            baseLevel = GameObject.FindGameObjectWithTag("BaseLevel");

        Vector3 newPos = transform.position;
        distanceToPlayer = player.transform.position.y - newPos.y;

        float maxOffset = offset;

        const float treshold = 0.005f;
        if (Mathf.Abs(distanceToPlayer) > treshold)
        {
            if (baseLevel != null)
            {
                float levelPos = baseLevel.transform.position.y;
                float playerDistance = player.transform.position.y - levelPos;

                // Near the base level the target rises by the shortfall: offset 40, minHeight 200
                // and a player 150 above base give maxOffset 90.
                if (playerDistance < minHeight)
                    maxOffset = offset + (minHeight - playerDistance);
            }
            if (deltaScreen) maxOffset += 30;
            // Moves 5% of the remaining gap each fixed step, so the camera eases in; while it is
            // on another screen the target sits 30 units higher.
            newPos.y += (player.transform.position.y + maxOffset - newPos.y) * 0.05f;
        }
        // Horizontal easing is faster, at 20% of the gap per step.
        newPos.x += (targetX - transform.position.x) * 0.2f;

        transform.position = CheckYLimit(newPos);
    }

    void Update()
    {
        // Columns: x below 0 targets -112, 0 to 224 targets 112, 224 to 448 targets 336, and
        // beyond that 560.
        if (player.transform.position.x < 0)
        {
            targetX = -112;
            // This fires only on a frame where the camera's side-screen state differs from the
            // last frame's, so each crossing triggers one change.
            if(isOnOtherScreen() != deltaScreen)
            {
                ChangeScreen(Level.Screen.RIGHT);
                SoundManager.instance.tweenMusicVolume(0.3f, 0.3f);
                SoundManager.instance.tweenLowPass(1500f, 0.3f);
            }
        }
        else if (player.transform.position.x < rightEdge)
        {
            targetX = rightEdge / 2f; //112
            if (isOnOtherScreen() != deltaScreen)
            {
                ChangeScreen(Level.Screen.CENTER);
                SoundManager.instance.tweenMusicVolume(1f, 0.3f);
                SoundManager.instance.tweenLowPass(22000, 0.3f);
            }
        }
        else
        {
            if (player.transform.position.x >= rightEdge * 2) targetX = rightEdge / 2f * 5;
            else targetX = rightEdge / 2f * 3;
            if (isOnOtherScreen() != deltaScreen)
            {
                ChangeScreen(Level.Screen.LEFT);
                SoundManager.instance.tweenMusicVolume(0.3f, 0.3f);
                SoundManager.instance.tweenLowPass(1500f, 0.3f);
            }
        }

        // The toggled value holds only until the next Update recomputes targetX from the player's
        // position.
        if (Input.GetKeyDown(KeyCode.A)) //Toggle between two other screens
        {
            if (targetX == 112f) targetX = 336f;
            else targetX = 112;
        }
        deltaScreen = isOnOtherScreen();
    }

    public bool isOnOtherScreen()
    {
        // True whenever the camera centre lies outside the 0 to 224 span, on either side.
        if (transform.position.x > 224f || transform.position.x < 0)
            return true;

        return false;
    }

    private Vector3 CheckYLimit(Vector3 currentPos)
    {
        // Without an ApplyYLimit call, positions pass through unchanged; after one, y is capped
        // from above at yLimit.
        if (!applyYLimit)
            return currentPos;

        return new Vector3(currentPos.x, Mathf.Clamp(currentPos.y, float.NegativeInfinity, yLimit), currentPos.z);
    }

    public delegate void OnEnterCenterScreen();
    public static event OnEnterCenterScreen onEnterCenterScreenEvent;

    public delegate void OnEnterRightScreen();
    public static event OnEnterRightScreen onEnterRightScreenEvent;

    public delegate void OnEnterLeftScreen();
    public static event OnEnterLeftScreen onEnterLeftScreenEvent;

    private void ChangeScreen(Level.Screen newScreen)
    {
        // currentScreen starts as the enum's default member, so a first change to that member is
        // logged and dropped.
        if (currentScreen.Equals(newScreen))
        {
            Debug.Log("ERROR. The current screen " + currentScreen + " is the same as the new one: " + newScreen);
            return;
        }

        currentScreen = newScreen;
        switch (currentScreen)
        {
            case Level.Screen.CENTER:
                StartScreenCenter();
                break;
            case Level.Screen.RIGHT:
                StartScreenRight();
                break;
            case Level.Screen.LEFT:
                StartScreenLeft();
                break;
        }
    }

    private void StartScreenCenter()
    {
        if (onEnterCenterScreenEvent != null)
            onEnterCenterScreenEvent();
    }

    private void StartScreenRight()
    {
        if (onEnterRightScreenEvent != null)
            onEnterRightScreenEvent();
    }

    private void StartScreenLeft()
    {
        if (onEnterLeftScreenEvent != null)
            onEnterLeftScreenEvent();
    }
}

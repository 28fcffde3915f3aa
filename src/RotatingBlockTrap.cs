/*
 * Turns this block 90 degrees about z every m_RotationInterval seconds with a DOTween rotation.
 * Components on the block and its children are told to stop firing and take the new direction,
 * then to resume with a reset shot clock once the turn completes. A separately instantiated pin
 * follows the block's position and is hidden and shown with it.
 */
using UnityEngine;
using DG.Tweening;

public class RotatingBlockTrap : MonoBehaviour
{
    public float m_RotationDuration;
    public float m_RotationInterval;
    public GameObject m_PinPrefab;
    private bool m_Rotating;
    public bool m_Clockwise = true;
    private float m_Clock;

    private GameObject m_Pin;

    void Awake()
    {
        m_Pin = Instantiate(m_PinPrefab, this.transform.position, Quaternion.identity);
    }

    void OnDisable()
    {
        // Resetting the clock here makes a re-enabled block wait a full interval before its next
        // turn.
        m_Clock = 0;
        m_Rotating = false;
        if(m_Pin != null)
            m_Pin.SetActive(false);
    }

    void OnEnable()
    {
        m_Pin.transform.position = this.transform.position;
        m_Pin.SetActive(true);
    }

    void Update()
    {
        // Make sure the pin keeps position
        m_Pin.transform.position = this.transform.position;

        // The interval clock is paused while a turn is in progress and restarts at 0 once a turn
        // starts.
        if (m_Rotating)
            return;

        m_Clock += Time.deltaTime;
        if(m_Clock > m_RotationInterval)
        {
            Rotate();
            m_Clock = 0;
        }
    }

    private void Rotate()
    {
        m_Rotating = true;

        // The target is the current z angle plus or minus 90, so successive clockwise turns go 0,
        // 90, 180.
        float angle = this.transform.rotation.eulerAngles.z;

        float toAngle = 90f;
        if (!m_Clockwise)
            toAngle = -90f;

        angle += toAngle;        

        this.BroadcastMessage("SetDirection", toAngle, SendMessageOptions.DontRequireReceiver);
        this.BroadcastMessage("ToggleFiring", false, SendMessageOptions.DontRequireReceiver);

        SoundManager.instance.playSoundInRange("rotate_block", transform.position, 0.8f, false, 1f, true);

        transform.DORotate(new Vector3(0, 0, angle), m_RotationDuration).SetEase(Ease.InQuad).OnComplete(() =>
        {
            m_Rotating = false;

            this.BroadcastMessage("ToggleFiring", true, SendMessageOptions.DontRequireReceiver);
            this.BroadcastMessage("ResetShotClock", SendMessageOptions.DontRequireReceiver);
        });
    }


}

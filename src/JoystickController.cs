/*
 * Floating touch joystick that publishes its direction through static fields read by other code.
 * The first touch that begins outside the top tenth of the screen claims the stick: its base
 * appears under the finger, and later moves report a unit direction in vector while the ball
 * follows the finger. Releasing that finger, pausing, or hiding the root canvas zeroes the output;
 * only one finger drives the stick at a time.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class JoystickController : MonoBehaviour
{
    private Camera mainCamera;
    private Coroutine routineKeyUpdate;
    private CanvasGroup canvasGroup;
    private Vector2 halfSize;
    private Vector2 size;
    private Canvas rootCanvas;
    /// <summary>
    /// Set to 1 when a finger claims the stick and 0 when it is released.
    /// </summary>
    public static float moveSpeed;

    [SerializeField] private bool IsNeedToShowJoystick = true;

    public Transform ball;
    /// <summary>
    /// Normalized drag direction; zero inside the dead zone, while released and while paused.
    /// </summary>
    public static Vector2 vector;

    /// <summary>
    /// Id of the finger driving the stick, or -1 when none is.
    /// </summary>
    int fingerId = -1;
    private Vector2 startPos;
    private float limitX;
    private float limitY;
    /// <summary>
    /// Writes are ignored when IsNeedToShowJoystick is off: alpha stays 0, so the stick still works
    /// but is invisible.
    /// </summary>
    public float JoyStickAlpha
    {
        get => canvasGroup.alpha;
        private set
        {
            if (IsNeedToShowJoystick == true)
            {
                canvasGroup.alpha = value;
            }
            else
            {
                canvasGroup.alpha = 0;
            }
        }
    }
    private bool isPushed;

    void Awake()
    {
        rootCanvas                 = GetComponentInParent<Canvas>();
        mainCamera                 = Camera.main;
        canvasGroup                = GetComponent<CanvasGroup>();
        RectTransform rectTransform= GetComponent<RectTransform>();
        size                       = rectTransform.sizeDelta;
        halfSize                   = size / 2.0f;
        // Touches must begin below 90 percent of the screen height, for example under 1728 pixels
        // on a 1920-high screen. The width limit admits any x on screen.
        limitX                     = Screen.width      * 1.0f;
        limitY                     = Screen.height     * 0.9f;
        JoyStickAlpha              = 0;
        isPushed                   = false;
    }

    Vector3 ScreenToWorldPos(Vector3 screenPos)
    {
        Vector3 result = mainCamera.ScreenToWorldPoint(screenPos);
        // Flattens to z 0 so the joystick sits on the 2D plane.
        result.z = 0;
        return result;
    }


    void Update()
    {
        // While paused or hidden, output stays zero but fingerId is kept, so the same finger
        // resumes control afterwards unless all touches end first.
        if (rootCanvas.enabled == false || Time.timeScale <= 0)
        {
            vector = Vector2.zero;
            JoyStickAlpha = 0;
            return;
        }

        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);

                // A new touch is ignored while another finger already owns the stick.
                if (touch.phase == TouchPhase.Began && touch.position.x < limitX && touch.position.y < limitY && fingerId == -1)
                {
                    fingerId = touch.fingerId;
                    JoyStickAlpha = 1.0f;
                    transform.position = ScreenToWorldPos(touch.position);
                    startPos = touch.position;
                    moveSpeed = 1;
                }

                // Only Moved updates the output, so a stationary finger keeps the last direction.
                if (touch.phase == TouchPhase.Moved && fingerId == touch.fingerId)
                {
                    Vector2 dragOffset = (touch.position - startPos);
                    Vector2 dir = dragOffset.normalized;
                    vector = dir;

                    // Beyond the radius (half the width) the offset is clamped. With radius 100
                    // and a 150-pixel drag to the right, the offset becomes 100. In floating mode
                    // startPos shifts 50 right so the base trails the finger; in fixed mode the
                    // ball stops at the rim.
                    if (dragOffset.magnitude >= halfSize.x)
                    {
                        dragOffset = dir * halfSize.x;

                        if (JoyStickControl.IsFix == false)
                        {
                            startPos = touch.position - dragOffset;
                            transform.position = ScreenToWorldPos(startPos);
                            ball.position = ScreenToWorldPos(touch.position);
                        }
                        else
                            ball.position = ScreenToWorldPos(dragOffset + startPos);
                    }
                    else
                    {
                        // Dead zone: within 20 percent of the radius (20 pixels for radius 100)
                        // the direction is zero, though the ball still follows the finger.
                        if (dragOffset.magnitude <= halfSize.x * 0.2f)
                            vector = Vector2.zero;
                        ball.position = ScreenToWorldPos(touch.position);
                    }
                }

                // On touch end, or a touch the system canceled
                if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && fingerId == touch.fingerId)
                {
                    JoyStickAlpha       = 0.0f;
                    fingerId            = -1;
                    vector              = Vector2.zero;
                    moveSpeed           = 0;
                    // Returning here skips any remaining touches for this frame.
                    return;
                }
            }
        }
        else
        {
            // No touch left: a finger lifted while the game was paused or the canvas hidden frees
            // the stick too.
            fingerId = -1;
        }
    }
}

/*
 * Scrolls the attached orthographic camera along x within bounds derived from the theme map width
 * and the screen aspect. Callers set a target x, and Update eases the camera toward it with
 * SmoothDamp every frame, clamping to the bounds. Touch drags from TouchEventObserver shift the
 * target directly and set customTime to one second, during which programmatic target changes are
 * ignored. The bounds are computed in the Start coroutine once ThemeManager exists, so they are
 * zero before then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraController : GameObjectSingleton<CameraController>
{
    private const float MIN_DISTANCE = 0.1f;

    private Camera inGameCamera;

    private float moveVelocity;
    private Vector2 targetPosition;

    private bool isMoving;

    private float cameraMinPosX;
    private float cameraMaxPosX;

    /// <summary>
    /// Null means no drag is in progress, so Moved events that arrive without a preceding Began are
    /// ignored.
    /// </summary>
    private Vector3? lastTouchPos;

    private CameraMoveSpeed speed;
    private float dampTime = 0.5f;

    /// <summary>
    /// orthographicSize is half the view height, so multiplying by width/height gives half the
    /// visible width in world units; for example, size 5 at 1920x1080 gives about 8.89.
    /// </summary>
    private float cameraOrthographicSize;

    /// <summary>
    /// Seconds of unscaled time left during which SetTargetPositionX and SetRelativeTargetPositionX
    /// do nothing. Each touch event resets it to 1, and Update counts it down.
    /// </summary>
    private float customTime = 0;

    public float CameraMinPosX
    {
        get { return cameraMinPosX; }
    }

    public float CameraMaxPosX
    {
        get { return cameraMaxPosX; }
    }

    public float CameraOrthographicSize
    {
        get { return cameraOrthographicSize; }
    }

    /// <summary>
    /// 0 at the left bound and 1 at the right; for example, bounds -10 and 10 with x = 5 give 0.75.
    /// </summary>
    public float NormalizedPosX
    {
        get
        {
            // 현재 카메라의 위치를 0~1 값으로 Normalize
            return (transform.position.x - cameraMinPosX) / (cameraMaxPosX - cameraMinPosX);
        }
    }

    public bool IsMoving
    {
        get { return isMoving; }
    }

    /// <summary>
    /// Jumps without easing. targetPosition is left unchanged, so Update keeps moving the camera
    /// toward the old target if the two differ.
    /// </summary>
    public void MoveToMinPosX()
    {
        Vector3 pos = this.transform.position;
        pos.x = CommonUtils.RoundFloat(-ThemeManager.Instance.mapData.mapSizeX / 2 +
                                       (inGameCamera.orthographicSize * Screen.width / Screen.height), 2);
        this.transform.position = pos;
    }

    public void SetTargetPositionX(float targetPositionX, CameraMoveSpeed speed = CameraMoveSpeed.NORMAL)
    {
        if (customTime > 0)
            return;

        // The target is not clamped here; Move clamps the camera position instead.
        targetPosition.x = targetPositionX;
        UpdateSpeed(speed);
    }

    public void SetRelativeTargetPositionX(float amountX, CameraMoveSpeed speed = CameraMoveSpeed.FAST)
    {
        if (customTime > 0)
            return;

        // amountX is scaled by 1/15 from the current position, then clamped; for example, x = 2
        // and amountX = 30 give a target of 4.
        targetPosition.x = this.transform.position.x + amountX / 15;
        targetPosition.x = Mathf.Clamp(targetPosition.x, cameraMinPosX, cameraMaxPosX);
        UpdateSpeed(speed);
    }

    /// <summary>
    /// Returns the signed distance by which positionX lies outside a band of ±(half width / 2 /
    /// 0.8) around the camera: negative to the left, positive to the right, 0 inside. For example,
    /// with camera x = 0 and half width 8, the band is ±5, and position 7 returns 2.
    /// </summary>
    public float GetOverEdgeAmount(float positionX)
    {
        float minPosX = this.transform.position.x - cameraOrthographicSize / 2f / 0.8f;
        float maxPosX = this.transform.position.x + cameraOrthographicSize / 2f / 0.8f;

        if (positionX < minPosX)
        {
            return positionX - minPosX;
        }
        else if (positionX > maxPosX)
        {
            return positionX - maxPosX;
        }

        return 0f;
    }

    protected override void Awake()
    {
        base.Awake();

        inGameCamera = this.GetComponent<Camera>();
        cameraOrthographicSize = inGameCamera.orthographicSize * Screen.width / Screen.height;
    }

    protected IEnumerator Start()
    {
        while (ThemeManager.Instance == null)
        {
            yield return null;
        }

        // The bounds keep the view edges inside the map: with map width 40 and half width 8.89, x
        // is limited to -11.11 through 11.11, rounded to two decimals.
        cameraMinPosX = CommonUtils.RoundFloat(-ThemeManager.Instance.mapData.mapSizeX / 2 +
                                               (inGameCamera.orthographicSize * Screen.width / Screen.height), 2);
        cameraMaxPosX = CommonUtils.RoundFloat(ThemeManager.Instance.mapData.mapSizeX / 2 -
                                               (inGameCamera.orthographicSize * Screen.width / Screen.height), 2);

        // Drag input is only connected if the observer exists at this moment.
        if (GameObjectSingleton<TouchEventObserver>.Instance != null)
        {
            GameObjectSingleton<TouchEventObserver>.Instance.AddOnTouch(OnTouch);
        }
    }

    protected void OnDestroy()
    {
        if (GameObjectSingleton<TouchEventObserver>.Instance != null)
        {
            GameObjectSingleton<TouchEventObserver>.Instance.RemoveOnTouch(OnTouch);
        }
    }

    protected void Update()
    {
        if (!Mathf.Approximately(targetPosition.x, transform.position.x))
        {
            Move();
            isMoving = true;
        }
        else
        {
            isMoving = false;
        }

        // Unscaled time lets the lockout expire even when Time.timeScale is 0.
        if (customTime > 0)
            customTime -= Time.unscaledDeltaTime;
    }

    private void Move()
    {
        Vector3 position = transform.position;
        position.x = Mathf.SmoothDamp(transform.position.x, targetPosition.x, ref moveVelocity, dampTime);
        position.x = Mathf.Clamp(position.x, cameraMinPosX, cameraMaxPosX);
        transform.position = position;
    }

    private void OnTouch(Vector3 touchPosition, TouchPhase touchPhase)
    {
        touchPosition.z = 0f;

        switch (touchPhase)
        {
            case TouchPhase.Began:
                {
                    lastTouchPos = touchPosition;
                    customTime = 1;
                }
                break;

            case TouchPhase.Moved:
                {
                    if (!lastTouchPos.HasValue)
                        return;

                    // Dragging the finger right increases touch x, making distance negative, so
                    // the target moves left and the view follows the finger.
                    float distance = lastTouchPos.Value.x - touchPosition.x;

                    // Moves of 0.1 world units or less do not update lastTouchPos, so small moves
                    // add up until one exceeds the threshold.
                    if (Mathf.Abs(distance) > MIN_DISTANCE)
                    {
                        targetPosition.x += distance;
                        targetPosition.x = Mathf.Clamp(targetPosition.x, cameraMinPosX, cameraMaxPosX);

                        lastTouchPos = touchPosition;
                    }
                    customTime = 1;
                }
                break;

            case TouchPhase.Ended:
                {
                    if (lastTouchPos.HasValue)
                    {
                        lastTouchPos = null;
                        customTime = 1;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// FAST uses 0.1 s, NORMAL 0.25 s and SLOW 0.5 s; dampTime starts at 0.5 before any call, and
    /// any other enum value keeps the previous value.
    /// </summary>
    private void UpdateSpeed(CameraMoveSpeed speed)
    {
        this.speed = speed;
        switch (this.speed)
        {
            case CameraMoveSpeed.FAST:
                dampTime = 0.1f;
                break;
            case CameraMoveSpeed.NORMAL:
                dampTime = 0.25f;
                break;
            case CameraMoveSpeed.SLOW:
                dampTime = 0.5f;
                break;
        }
    }
}

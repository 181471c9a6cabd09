/*
 * Turns editor mouse input or the first device touch into world positions through the main camera
 * and passes them, with the touch phase, to every subscribed handler. Input over UI is dropped,
 * and LockTouch suppresses all broadcasts until it is unlocked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchEventObserver : GameObjectSingleton<TouchEventObserver>
{
    public delegate void OnTouch(Vector3 touchPosition, TouchPhase touchPhase);

    private Camera mainCamera;

    private bool touchLocked;

    private OnTouch onTouch;

    public void LockTouch(bool touchLocked)
    {
        this.touchLocked = touchLocked;
    }

    public void AddOnTouch(OnTouch onTouch)
    {
        // Adding the same handler twice makes it run twice per event; each RemoveOnTouch takes off
        // one instance.
        this.onTouch += onTouch;
    }

    public void RemoveOnTouch(OnTouch onTouch)
    {
        this.onTouch -= onTouch;
    }

    protected void Start()
    {
        mainCamera = Camera.main;
    }

    protected void Update()
    {
        if (Application.isEditor)
        {
            // MARK: 에디터에서는 메인 카메라가 꺼지는 경우가 있다.
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            // MARK: 마우스가 UI 위에 있는지 체크
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            // On the press frame, both Began and Moved fire, because GetMouseButton is also true;
            // the release frame sends only Ended.
            if (Input.GetMouseButtonDown(0))
            {
                HandleTouch(mainCamera.ScreenToWorldPoint(Input.mousePosition), TouchPhase.Began);
            }
            if (Input.GetMouseButton(0))
            {
                HandleTouch(mainCamera.ScreenToWorldPoint(Input.mousePosition), TouchPhase.Moved);
            }
            if (Input.GetMouseButtonUp(0))
            {
                HandleTouch(mainCamera.ScreenToWorldPoint(Input.mousePosition), TouchPhase.Ended);
            }
        }
        else
        {
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            // MARK: 터치가 UI 위에 있는지 체크
            if (EventSystem.current != null)
            {
                // While any UI object is selected, all touch input is ignored.
                if (EventSystem.current.currentSelectedGameObject != null)
                    return;

                foreach (Touch touch in Input.touches)
                {
                    if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                    {
                        return;
                    }
                }   
            }

            if (Input.touchCount >0)
            {
                // Only the first touch is forwarded; other fingers are dropped.
                HandleTouch(mainCamera.ScreenToWorldPoint(Input.touches[0].position), Input.touches[0].phase);
            }
        }
    }

    private void HandleTouch(Vector3 touchPosition, TouchPhase touchPhase)
    {
        // Locked input is discarded rather than queued.
        if (touchLocked)
            return;

        touchPosition.z = 0f;

        if (onTouch != null)
        {
            onTouch.Invoke(touchPosition, touchPhase);
        }
    }
}

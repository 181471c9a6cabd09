/*
 * Runs pooled tween handlers from a single scene instance and advances each one in the frame phase
 * it was created for. CreateTweener reuses a completed handler from the shared list or adds a new
 * one, then resets and delays it. Update, LateUpdate and an end-of-frame coroutine each pass
 * Time.deltaTime to UpdateTweener for their own phase. Awake must run before any CreateTweener
 * call, because the static instance and the list are set there.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleTweenManager : MonoBehaviour {
    public enum Timing {
        BeforeUpdate,
        AfterUpdate,
        AfterLateUpdate,
    }

    public enum TransformTween {
        Position,
        Rotation,
        EulerAngle,
        LocalPosition,
        LocalRotation,
        LocalEulerAngle,
    }

    public delegate void TweenDelegate<T>(T val);

    private static SimpleTweenManager _inst;

    private List<SimpleTweenHandler> tweener;
    /// <summary>
    /// True while the end-of-frame coroutine is running, so CreateTweener starts at most one
    /// coroutine at a time.
    /// </summary>
    private bool afterLateUpdate;

    protected void Awake() {
        _inst = this;
        tweener = new List<SimpleTweenHandler>();
        afterLateUpdate = false;
    }

    protected void Update() {
        UpdateTweener(Timing.BeforeUpdate, Time.deltaTime);
    }

    protected void LateUpdate() {
        UpdateTweener(Timing.AfterUpdate, Time.deltaTime);
    }

    /// <summary>
    /// Waits for end of frame again as long as a pass advanced at least one AfterLateUpdate
    /// handler. When a pass finds none, the loop ends and the flag is cleared, so the next such
    /// tween restarts the coroutine.
    /// </summary>
    System.Collections.IEnumerator AfterLateUpdate() {
        do {
            yield return new WaitForEndOfFrame();
        } while (UpdateTweener(Timing.AfterLateUpdate, Time.deltaTime) > 0);
        afterLateUpdate = false;
    }

    public static SimpleTweenHandler CreateTweener(GameObject owner, Timing timing, float duration, float delay, EasingObject.EasingPosition fn, float overshoot_amplitude = 0.0f, float period = 0.0f) {
        // Completed handlers are recycled, so a handler a caller kept after completion may be
        // handed out again.
        var handler = _inst.tweener.Find((a) => a.Completed);
        if (handler == null) {
            handler = new SimpleTweenHandler();
            _inst.tweener.Add(handler);
        }

        handler.owner = owner;
        handler.timing = timing;

        handler.Reset(duration, fn, overshoot_amplitude, period);
        handler.Delay(delay);

        if (timing == Timing.AfterLateUpdate && !_inst.afterLateUpdate) {
            _inst.StartCoroutine(_inst.AfterLateUpdate());
            _inst.afterLateUpdate = true;
        }

        return handler;
    }

    public static void CancelTweener(SimpleTweenHandler handler) {
        handler.Clear();
    }

    int UpdateTweener(Timing timing, float deltaTime) {
        int count = 0;
        foreach (var handler in tweener) {
            if (handler.Completed) continue;
            // A destroyed owner compares equal to null under Unity's overloaded ==, so its tween
            // is cleared whatever its timing.
            if (handler.owner == null) {
                // owner was deleted, cancel the tween
                handler.Clear();
                continue;
            }
            if (handler.timing != timing) continue;
            handler.UpdateTween(deltaTime);
            count++;
        }
        return count;
    }
}

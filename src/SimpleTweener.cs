/*
 * The progress of one tween: after an optional delay, Update advances the elapsed time and sets
 * LastLerp to the eased progress until the duration is reached, when Completed becomes true.
 * The static lerps produce values from that progress for SimpleTweenHandler.
 */
using UnityEngine;

public class SimpleTweener
{
    private float duration;
    private float elapsed;
    private float delay;
    private EasingObject.EasingPosition easing;
    private float overshootAmplitude;
    private float period;

    public bool Completed { get; private set; }

    public float LastLerp { get; private set; }

    public bool SwapStartEnd { get; set; }

    public void Reset(float duration, EasingObject.EasingPosition fn, float overshootAmplitude, float period)
    {
        this.duration = duration;
        easing = fn;
        this.overshootAmplitude = overshootAmplitude;
        this.period = period;
        elapsed = 0f;
        delay = 0f;
        LastLerp = 0f;
        Completed = false;
    }

    public void Delay(float delay)
    {
        this.delay = delay;
    }

    public void Kill()
    {
        Completed = true;
    }

    public void Update(float deltaTime)
    {
        if (Completed)
        {
            return;
        }
        if (delay > 0f)
        {
            delay -= deltaTime;
            if (delay > 0f)
            {
                return;
            }
            // The part of the frame left after the delay counts towards the tween.
            deltaTime = -delay;
            delay = 0f;
        }
        elapsed = Mathf.Min(elapsed + deltaTime, duration);
        LastLerp = elapsed < duration ? easing(elapsed, duration, overshootAmplitude, period) : 1f;
        Completed = elapsed >= duration;
    }

    public static int IntLerp(int start, int end, float t)
    {
        return start + Mathf.RoundToInt((end - start) * t);
    }

    public static float FloatLerp(float start, float end, float t)
    {
        return start + (end - start) * t;
    }

    public static Vector2 Vector2Lerp(Vector2 start, Vector2 end, float t)
    {
        return Vector2.LerpUnclamped(start, end, t);
    }

    public static Vector3 Vector3Lerp(Vector3 start, Vector3 end, float t)
    {
        return Vector3.Lerp(start, end, t);
    }

    public static Color ColorLerp(Color start, Color end, float t)
    {
        return new Color(FloatLerp(start.r, end.r, t), FloatLerp(start.g, end.g, t), FloatLerp(start.b, end.b, t), FloatLerp(start.a, end.a, t));
    }
}

/*
 * Easing functions in the (time, duration, overshoot or amplitude, period) form the tween
 * manager passes on to SimpleTweener.Reset; each returns the eased progress, 0 at the start and 1
 * at the end.
 */
public class EasingObject
{
    public delegate float EasingPosition(float time, float duration, float overshootOrAmplitude, float period);

    public static float Linear(float time, float duration, float overshootOrAmplitude, float period)
    {
        return time / duration;
    }
}

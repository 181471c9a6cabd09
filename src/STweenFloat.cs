/*
 * Base of the STween components: Begin runs one float from a start to an end value over the
 * Inspector-set duration through SimpleTweenManager, owned by this object, and hands each value
 * to Apply. A new Begin takes over from a tween still running.
 */
using UnityEngine;

public abstract class STweenFloat : MonoBehaviour
{
    [SerializeField] private float duration = 0.5f;

    private int runs;

    public float Duration
    {
        get { return duration; }
    }

    public void Begin(float from, float to, SimpleTweenerEx.EasingType ease)
    {
        int run = ++runs;
        SimpleTweenManager.CreateTweener(gameObject, SimpleTweenManager.Timing.BeforeUpdate, duration, 0f, SimpleTweenerEx.GetEasing(ease))
            .CreateTween(from, to, value =>
            {
                if (run == runs)
                {
                    Apply(value);
                }
            });
    }

    protected abstract void Apply(float value);
}

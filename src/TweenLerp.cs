/*
 * Tweens values between a start and an end. SimpleTweenHandler advances its SimpleTweener base
 * once per tick. Each registered ITweenInfo then reads a TweenLerp, whose Value is computed from
 * that base's LastLerp and SwapStartEnd, and writes the result to a Transform or passes it to a
 * callback. TweenLerp keeps no progress of its own, only a reference to the tweener, so every copy
 * of it reports the same current value. When Completed is true after a tick, the handler empties
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Structure to store data on the tween and produce a new value.
/// </summary>
/// <typeparam name="T">Some type used for lerp.</typeparam>
public struct TweenLerp<T>
{
    /// <summary>
    /// The lerp delegate. This is meant to generate a new value for each update tick.
    /// </summary>
    /// <param name="start">The start value.</param>
    /// <param name="end">The end value.</param>
    /// <param name="t">The t value.</param>
    /// <returns>The new lerped value.</returns>
    public delegate T Lerp( T start, T end, float t );

    public bool enabled;
    public T start;
    public T end;
    private Lerp lerp;

    /// <summary>
    /// This is the shared progress source. All tweens created by one handler hold this same
    /// reference, so they advance together.
    /// </summary>
    private SimpleTweener tweener;

    public TweenLerp( T s, T e, Lerp l, SimpleTweener tweener )
    {
        this.enabled = true;
        this.start = s;
        this.end = e;
        this.tweener = tweener;

        lerp = l;
    }

    public T Start { get { return start; } }
    public T End { get { return end; } }
    public T Value {
        get {
            // When SwapStartEnd is set, the ends are passed reversed. With start 0, end 10 and
            // LastLerp 0.25, a linear lerp gives 7.5 instead of 2.5.
            if( tweener.SwapStartEnd )
                return lerp( end, start, tweener.LastLerp );
            else
                return lerp( start, end, tweener.LastLerp );
        }
    }

    public SimpleTweener Tweener { get { return tweener; } }
}


public class SimpleTweenHandler : SimpleTweener
{
    public GameObject owner {
        get;
        set;
    }

    public SimpleTweenManager.Timing timing {
        get;
        set;
    }

    /// <summary>
    /// Holds boxed copies of the tween structs. These copies never need writing back, because their
    /// value comes from the shared tweener rather than from their own fields.
    /// </summary>
    private List<ITweenInfo> tweenInfo;

    public SimpleTweenHandler()
        : base()
    {
        owner = null;

        tweenInfo = new List<ITweenInfo>();
    }

    /// <summary>
    /// Call by Update on the tween manager.
    /// </summary>
    /// <param name="deltaTime">The change in time.</param>
    public void UpdateTween( float deltaTime )
    {
        // Advances the base first, so every tween below reads this tick's LastLerp.
        base.Update( deltaTime );

        foreach( ITweenInfo tween in tweenInfo )
            tween.Update();

        // Checked after the tweens run, so the final tick's values reach their targets before
        // Clear empties the list.
        if( Completed )
            Clear();
    }

    public void Clear()
    {
        // Kills the base tweener, then drops the owner and all tweens. The list object itself is
        // kept for later CreateTween calls.
        Kill();

        owner = null;
        tweenInfo.Clear();
    }

    /// <summary>
    /// Tween an int.
    /// </summary>
    /// <param name="start">Start the tween at this value.</param>
    /// <param name="end">End the tween at this value.</param>
    public void CreateTween( int start, int end, SimpleTweenManager.TweenDelegate<int> onTween )
    {
        CreateTween( start, end, IntLerp, onTween );
    }

    public void CreateTween( float start, float end, SimpleTweenManager.TweenDelegate<float> onTween )
    {
        CreateTween( start, end, FloatLerp, onTween );
    }

    public void CreateTween( Vector2 start, Vector2 end, SimpleTweenManager.TweenDelegate<Vector2> onTween )
    {
        CreateTween( start, end, Vector2Lerp, onTween );
    }

    /// <summary>
    /// A Transform and a callback may both be given. The transform tween is added first, so within
    /// a tick the transform is set before the callback sees the value. If both are null, nothing is
    /// added.
    /// </summary>
    public void CreateTween( Vector3 start, Vector3 end, SimpleTweenManager.TweenDelegate<Vector3> onTween, Transform xform, SimpleTweenManager.TransformTween xformType )
    {
        if( xform != null )
        {
            XformVector3Tween tween;

            tween.tweenLerp = new TweenLerp<Vector3>( start, end, Vector3Lerp, this );
            tween.xform = xform;
            tween.xformType = xformType;

            tweenInfo.Add( tween );
        }

        if( onTween != null )
            CreateTween( start, end, Vector3Lerp, onTween );
    }

    public void CreateTween( Quaternion start, Quaternion end, SimpleTweenManager.TweenDelegate<Quaternion> onTween, Transform xform, SimpleTweenManager.TransformTween xformType )
    {
        if( xform != null )
        {
            XformQuaternionTween tween;

            tween.tweenLerp = new TweenLerp<Quaternion>( start, end, Quaternion.Lerp, this );
            tween.xform = xform;
            tween.xformType = xformType;

            tweenInfo.Add( tween );
        }

        if( onTween != null )
            CreateTween( start, end, Quaternion.Lerp, onTween );
    }

    public void CreateTween( Color start, Color end, SimpleTweenManager.TweenDelegate<Color> onTween )
    {
        CreateTween( start, end, ColorLerp, onTween );
    }

    /// <summary>
    /// Every typed overload ends here. Each call adds one more tween driven by this handler's
    /// single tweener, so all values on one handler share one timing.
    /// </summary>
    public void CreateTween<TYPE>( TYPE start, TYPE end, TweenLerp<TYPE>.Lerp lerpfn, SimpleTweenManager.TweenDelegate<TYPE> onTween )
    {
        EventTween<TYPE> tween;

        tween.tweenLerp = new TweenLerp<TYPE>( start, end, lerpfn, this );
        tween.onTween = onTween;

        tweenInfo.Add( tween );
    }

    private struct XformVector3Tween : ITweenInfo
    {
        public SimpleTweenManager.TransformTween xformType;
        public Transform xform;
        public TweenLerp<Vector3> tweenLerp;

        public void Update()
        {
            // Only the four listed kinds have an effect. Any other TransformTween value leaves the
            // transform untouched.
            switch( xformType )
            {
                case SimpleTweenManager.TransformTween.Position:
                    xform.position = tweenLerp.Value;
                    break;
                case SimpleTweenManager.TransformTween.EulerAngle:
                    xform.eulerAngles = tweenLerp.Value;
                    break;
                case SimpleTweenManager.TransformTween.LocalPosition:
                    xform.localPosition = tweenLerp.Value;
                    break;
                case SimpleTweenManager.TransformTween.LocalEulerAngle:
                    xform.localEulerAngles = tweenLerp.Value;
                    break;

            }
        }
    }

    private struct XformQuaternionTween : ITweenInfo
    {
        public SimpleTweenManager.TransformTween xformType;
        public Transform xform;
        public TweenLerp<Quaternion> tweenLerp;

        public void Update()
        {
            // Any kind other than LocalRotation writes the world rotation.
            if( xformType == SimpleTweenManager.TransformTween.LocalRotation )
                xform.localRotation = tweenLerp.Value;
            else
                xform.rotation = tweenLerp.Value;
        }
    }

    private struct EventTween<T> : ITweenInfo
    {
        public SimpleTweenManager.TweenDelegate<T> onTween;
        public TweenLerp<T> tweenLerp;

        public void Update()
        {
            // Called once per UpdateTween with the value for the current progress.
            onTween( tweenLerp.Value );
        }
    }

    // ITweenInfo
    public interface ITweenInfo
    {
        void Update();
    }
}

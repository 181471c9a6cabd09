/*
 * Makes a Spine effect face the same way as its attacker and destroys it when an animation
 * completes; without Init, it lives until OnCompleteCallBack is called.
 */
using Spine;
using UnityEngine;

public class FxPlayer : MonoBehaviour
{
    private Spine.Unity.SkeletonAnimation skeletonAnimation;
    
    public void Init(bool initialFlipX)
    {
        skeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();

        if (skeletonAnimation != null)
        {
            // Any completion on the animation state destroys the effect, including the end of the
            // first loop of a looping animation.
            skeletonAnimation.AnimationState.Complete += OnComplete;
            skeletonAnimation.initialFlipX = initialFlipX;
            skeletonAnimation.skeleton.FlipX = initialFlipX;
        }
    }

    public void OnCompleteCallBack()
    {
        Destroy(gameObject);
    }

    void OnComplete(TrackEntry trackEntry)
    {
        Destroy(gameObject);
    }
}

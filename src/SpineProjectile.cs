/*
 * Plays named Spine animations on the attached SkeletonAnimation and lets coroutines wait until
 * each one finishes. Init must run first, because it caches the component and the skeleton's
 * animation list that PlayAnim searches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class SpineProjectile : MonoBehaviour
{
    [SpineAnimation]
    public string attackAnim = string.Empty;
    [SpineAnimation]
    public string damageAnim = string.Empty;
    
    protected SkeletonAnimation skeletonAnimation;
    protected ExposedList<Spine.Animation> animationList;

    public void Init()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        animationList = skeletonAnimation.SkeletonDataAsset.GetAnimationStateData().SkeletonData.Animations;
    }

    public IEnumerator PlayDamage()
    {
        yield return StartCoroutine(PlayAnim(damageAnim));
    }

    protected IEnumerator PlayAnim(string animationName)
    {
        // The name must match exactly; an unknown name logs an error and ends without waiting.
        // Otherwise, the wait lasts the animation's duration in scaled time.
        Spine.Animation anim = animationList.Find(a => a.Name.Equals(animationName));
        if (anim == null)
        {
            Debug.LogError(gameObject.name + " PlayAnim " + animationName + " is not found.");
            yield break;  
        }
         
        skeletonAnimation.AnimationName = anim.Name;
        yield return new WaitForSeconds(anim.Duration);
    }
}

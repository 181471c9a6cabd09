// Stand-in for spine-unity (namespace Spine.Unity): skeleton components over a blank placeholder skeleton.
using System;
using UnityEngine;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : Attribute
    {
    }

    // Blank art: one animation named "" (as a blank prefab's name fields read), 1 s long, one event "" at 0.5 s.
    public class SkeletonDataAsset : ScriptableObject
    {
        AnimationStateData stateData;

        public AnimationStateData GetAnimationStateData()
        {
            if (stateData == null)
            {
                SkeletonData data = new SkeletonData();
                Animation blank = new Animation(string.Empty, 1f);
                blank.events.Add(new Event(0.5f, new EventData(string.Empty)));
                data.Animations.items.Add(blank);
                stateData = new AnimationStateData(data);
            }
            return stateData;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public bool initialFlipX;
        [NonSerialized] public Skeleton skeleton;

        public SkeletonDataAsset SkeletonDataAsset
        {
            get
            {
                // spine-unity returns the field as set, null included; here a missing asset
                // becomes a new blank one.
                if (skeletonDataAsset == null)
                {
                    skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
                }
                return skeletonDataAsset;
            }
        }

        protected virtual void Awake()
        {
            skeleton = new Skeleton { FlipX = initialFlipX };
        }
    }

    // Plays its start animation (the blank one) from Awake and advances in Update by deltaTime × timeScale.
    public class SkeletonAnimation : SkeletonRenderer
    {
        public bool loop;
        public float timeScale = 1f;
        [SerializeField] string _animationName = string.Empty;
        [NonSerialized] AnimationState state;

        public AnimationState AnimationState
        {
            get
            {
                if (state == null)
                {
                    Initialize();
                }
                return state;
            }
        }

        // Unlike spine-unity, setting the same name again restarts it: every placeholder animation is named "".
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.current;
                return entry == null ? null : entry.animation.Name;
            }
            set
            {
                _animationName = value;
                AnimationState.SetAnimation(0, value, loop);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        void Initialize()
        {
            if (skeleton == null)
            {
                skeleton = new Skeleton { FlipX = initialFlipX };
            }
            state = new AnimationState(SkeletonDataAsset.GetAnimationStateData());
            // spine-unity skips an empty name; here only null is skipped, so the default "" starts
            // the blank animation.
            if (_animationName != null)
            {
                state.SetAnimation(0, _animationName, loop);
            }
        }

        void Update()
        {
            AnimationState.Update(Time.deltaTime * timeScale);
        }
    }

    /// <summary>
    /// Empty here: none of spine-unity's skeleton drawing for UI exists.
    /// </summary>
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
    }
}

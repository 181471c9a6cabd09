// Stand-in for the Spine runtime (namespace Spine): a skeleton's animations, events and the animation state.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T>
    {
        internal readonly List<T> items = new List<T>();

        public T Find(Predicate<T> match)
        {
            return items.Find(match);
        }
    }

    public class EventData
    {
        internal EventData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Event
    {
        internal Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        /// <summary>
        /// spine-csharp exposes Event.Time publicly; here it is internal, so game code cannot read
        /// it.
        /// </summary>
        internal float Time { get; private set; }
        public EventData Data { get; private set; }
    }

    public class Animation
    {
        internal readonly List<Event> events = new List<Event>();

        internal Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public float Duration { get; private set; }
    }

    public class SkeletonData
    {
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();
    }

    public class AnimationStateData
    {
        internal AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get; private set; }
    }

    public class Skeleton
    {
        public bool FlipX { get; set; }
    }

    public class TrackEntry
    {
        /// <summary>
        /// These fields are internal; spine-csharp's TrackEntry exposes its animation, loop flag
        /// and track time as public members.
        /// </summary>
        internal Animation animation;
        internal bool loop;
        internal float time;
        internal bool done;
    }

    // Track 0 only: plays one animation at a time, firing its events and Complete at each end of a loop.
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        readonly AnimationStateData data;
        internal TrackEntry current;

        internal AnimationState(AnimationStateData data)
        {
            this.data = data;
        }

        /// <summary>
        /// Internal here, and trackIndex is ignored; spine-csharp's SetAnimation is public and
        /// keeps a separate entry per track.
        /// </summary>
        internal TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = data.SkeletonData.Animations.Find(a => a.Name == animationName);
            if (animation == null)
            {
                throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            }
            current = new TrackEntry { animation = animation, loop = loop };
            return current;
        }

        internal void Update(float delta)
        {
            TrackEntry entry = current;
            if (entry == null || entry.done || delta <= 0)
            {
                return;
            }
            float last = entry.time;
            entry.time += delta;
            float duration = entry.animation.Duration;
            while (true)
            {
                float end = Math.Min(entry.time, duration);
                foreach (Spine.Event e in entry.animation.events)
                {
                    if (e.Time >= last && e.Time < end)
                    {
                        Event?.Invoke(entry, e);
                        if (current != entry)
                        {
                            return;
                        }
                    }
                }
                if (entry.time < duration)
                {
                    return;
                }
                Complete?.Invoke(entry);
                if (current != entry || !entry.loop || duration <= 0)
                {
                    entry.done = true;
                    return;
                }
                entry.time -= duration;
                last = 0;
            }
        }
    }
}

/*
 * Defines a Timeline clip whose behaviour carries flipX and flipY flags. CreatePlayable builds a
 * ScriptPlayable from the clip's template, so each playable starts with the values set on the
 * clip.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class SpineSkeletonFlipBehaviour : PlayableBehaviour {
    public bool flipX;
    public bool flipY;
}

[Serializable]
public class SpineSkeletonFlipClip : PlayableAsset, ITimelineClipAsset {
    public SpineSkeletonFlipBehaviour template = new SpineSkeletonFlipBehaviour ();
    public ClipCaps clipCaps => ClipCaps.None;

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner) {
        return ScriptPlayable<SpineSkeletonFlipBehaviour>.Create (graph, template);
    }
}

/*
 * Moves this object's y position in the world; Begin with no arguments plays the Inspector-set
 * range.
 */
using UnityEngine;

public class STweenPositionY : STweenFloat
{
    [SerializeField] private float from;
    [SerializeField] private float to;
    [SerializeField] private SimpleTweenerEx.EasingType easing;

    public void Begin()
    {
        Begin(from, to, easing);
    }

    protected override void Apply(float value)
    {
        Vector3 position = transform.position;
        position.y = value;
        transform.position = position;
    }
}

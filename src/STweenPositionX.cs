/*
 * Moves this object's local x position.
 */
using UnityEngine;

public class STweenPositionX : STweenFloat
{
    protected override void Apply(float value)
    {
        Vector3 position = transform.localPosition;
        position.x = value;
        transform.localPosition = position;
    }
}

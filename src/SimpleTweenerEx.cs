/*
 * Names the easing curves the STween components accept and maps each to its EasingObject
 * function.
 */
public class SimpleTweenerEx
{
    public enum EasingType
    {
        LinearEasing,
    }

    public static EasingObject.EasingPosition GetEasing(EasingType type)
    {
        return EasingObject.Linear;
    }
}

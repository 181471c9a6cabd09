/// <summary>
/// Build indices of the scenes (the splash is 0).
/// </summary>
public enum Scene
{
    INTRO = 1,
    MAIN = 2,
}

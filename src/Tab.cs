/// <summary>
/// The main screen's tabs; each value is the index of its button and content in UITabContents.
/// </summary>
public enum Tab
{
    MAIN = 0,
    QUEST = 1,
    DUNGEON = 2,
    BATTLE = 3,
    SHOP = 6,
}

// Stand-in for Unity's UnityEngine.GUIUtility (engine not available here): the clipboard is a string.
namespace UnityEngine
{
    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}

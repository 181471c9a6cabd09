/*
 * Typewriter effect on the Text beside it: only the first visibleCharacterCount characters show.
 * The rest stays in the text inside a transparent colour tag, so the layout does not move, and the
 * text's length exceeds the count until every character is visible. Text written by anyone else is
 * taken as the new full text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitVisibleCharacters : MonoBehaviour
{
    private const string HIDDEN_START = "<color=#00000000>";
    private const string HIDDEN_END = "</color>";

    private Text text;
    private string fullText = string.Empty;
    private string shownText;
    private int count;

    public int visibleCharacterCount
    {
        get { return count; }
        set
        {
            if (text == null)
            {
                text = GetComponent<Text>();
            }
            if (text.text != shownText)
            {
                fullText = text.text;
            }
            count = value;
            shownText = count < fullText.Length ? fullText.Substring(0, count) + HIDDEN_START + fullText.Substring(count) + HIDDEN_END : fullText;
            text.text = shownText;
        }
    }
}

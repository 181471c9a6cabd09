/*
 * The generic dialog: a title, a message and up to two buttons. A button is shown only when it
 * has a label; pressing it runs its callback, if any, and closes the dialog.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MessagePop : UEPopup
{
    [SerializeField] Text titleText;
    [SerializeField] Text messageText;
    [SerializeField] Text button1Text;
    [SerializeField] Text button2Text;
    [SerializeField] GameObject button1Object;
    [SerializeField] GameObject button2Object;

    UnityAction onClickButton1Callback;
    UnityAction onClickButton2Callback;

    public static MessagePop ShowPopup(string title, string msg, string button1Text = null, UnityAction button1Callback = null,
        string button2Text = null, UnityAction button2Callback = null)
    {
        var popup = GetInstantiateComponent<MessagePop>("Prefabs/UI/Pop/MessagePop");
        popup.Show(DEFAULT_TWEEN_DURATION, true);
        popup.titleText.text = title;
        popup.messageText.text = msg.Replace("\\n", "\n");
        popup.button1Object.SetActive(button1Text != null);
        popup.button1Text.text = button1Text;
        popup.onClickButton1Callback = button1Callback;
        popup.button2Object.SetActive(button2Text != null);
        popup.button2Text.text = button2Text;
        popup.onClickButton2Callback = button2Callback;
        popup.canBackgroundClose = button1Text == null && button2Text == null;
        return popup;
    }

    public void OnClickButton1()
    {
        if (onClickButton1Callback != null)
        {
            onClickButton1Callback();
        }
        Hide(DEFAULT_TWEEN_DURATION, true);
        AudioManager.PlaySFX(SFX_UI.button_click);
    }

    public void OnClickButton2()
    {
        if (onClickButton2Callback != null)
        {
            onClickButton2Callback();
        }
        Hide(DEFAULT_TWEEN_DURATION, true);
        AudioManager.PlaySFX(SFX_UI.button_click);
    }
}

/*
 * The generic dialog: the image message dialog without an image, with a title, a message and up
 * to two buttons.
 */
public class MessagePop : ImageMessagePop
{
    public static MessagePop ShowPopup(string title, string msg, string button1Text = null, DelOnClickButton button1Callback = null,
        string button2Text = null, DelOnClickButton button2Callback = null)
    {
        var popup = GetInstantiateComponent<MessagePop>("Prefabs/UI/Pop/MessagePop");
        popup.Show(default(ImageMessagePopType), title, msg, button1Text, button1Callback, button2Text, button2Callback);
        return popup;
    }
}

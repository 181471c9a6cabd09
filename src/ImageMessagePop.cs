/*
 * A message dialog with up to two buttons and an illustration chosen by type. Show sets the title
 * and message and shows each button only when its label is not null. It also stores the callbacks
 * and allows closing by tapping the background only when both labels are null. Each button runs
 * its callback, if one is set, before hiding and playing a click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageMessagePop : UEPopup
{
    public delegate void DelOnClickButton();

    [SerializeField] Text titleText;
    [SerializeField] Text messageText;
    [SerializeField] Text button1Text;
    [SerializeField] Text button2Text;
    [SerializeField] GameObject button1Object;
    [SerializeField] GameObject button2Object;
    /// <summary>
    /// Each entry pairs a type with an image. Show enables every image whose type matches and
    /// disables the rest, so duplicate types all appear and an unmatched type shows no image.
    /// </summary>
    [SerializeField] public List<ImageMessage> imageMessages = null; 

    DelOnClickButton onClickButton1Callback = null;
    DelOnClickButton onClickButton2Callback = null;

    public static ImageMessagePop ShowPopup(ImageMessagePopType type, string title, string msg, string button1Text = null,
        DelOnClickButton button1Callback = null, string button2Text = null, DelOnClickButton button2Callback = null)
    {
        var popup = GetInstantiateComponent<ImageMessagePop>("Prefabs/UI/Pop/ImageMessagePop");
        popup.Show(type, title, msg, button1Text, button1Callback, button2Text, button2Callback);
        return popup;
    }
    public void Show(ImageMessagePopType type, string title, string msg, string button1Text,
        DelOnClickButton button1Callback, string button2Text, DelOnClickButton button2Callback)
    {
        base.Show(DEFAULT_TWEEN_DURATION, true);
        button1Object.SetActive(button1Text != null);
        titleText.text = title;
        // Turns literal backslash-n sequences into real line breaks, so text stored with escaped
        // newlines still wraps.
        messageText.text = msg.Replace("\\n","\n");

        this.button1Text.text = button1Text;
        onClickButton1Callback = button1Callback;


        button2Object.SetActive(button2Text != null);
        this.button2Text.text = button2Text;
        onClickButton2Callback = button2Callback;

        // Example: a notice with only button1Text set gives false, so the player must press the
        // button; with no labels at all, a background tap closes the dialog.
        canBackgroundClose = button1Text == null && button2Text == null;

        for (var i = 0; i < imageMessages.Count; i++)
        {
            imageMessages[i].image.enabled = imageMessages[i].type == type;
        }
    }
    public void Hide()
    {
        base.Hide(DEFAULT_TWEEN_DURATION, true);
    }

    public void OnClickButton1()
    {
        // The callback runs before Hide is requested.
        if (onClickButton1Callback != null)
        {
            onClickButton1Callback();
        }

        Hide();
        AudioManager.PlaySFX(SFX_UI.button_click);
    }

    public void OnClickButton2()
    {
        if (onClickButton2Callback != null)
        {
            onClickButton2Callback();
        }

        Hide();
        AudioManager.PlaySFX(SFX_UI.button_click);
    }
}

/*
 * Timed reward prompt. It shows the reward amount in a localized message and reports the player's
 * choice through a callback supplied by the caller: true from the first button, false from the
 * second. Granting the reward is left to that callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TimeRewardPop : UEPopup
{
	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text messageText;

	[SerializeField]
	private Text button1Text;

	[SerializeField]
	private Text button2Text;

	/// <summary>
	/// Set in Show; when it is null, the buttons only close the popup.
	/// </summary>
	private UnityAction<bool> onResult;

	public static void ShowPopup(int reward, UnityAction<bool> onResult)
	{
		UEPopup.GetInstantiateComponent<TimeRewardPop>("Prefabs/UI/Pop/TimeRewardPop").Show(reward, onResult);
	}

	public void Show(int reward, UnityAction<bool> onResult)
	{
		base.Show(UEPopup.DEFAULT_TWEEN_DURATION, true);

		titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
		messageText.text = string.Format(GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.MSG_TIME_REWARD_MSG), reward);
		button1Text.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_5_TIMES);
		button2Text.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

		this.onResult = onResult;
	}

	public void Hide()
	{
		base.Hide(UEPopup.DEFAULT_TWEEN_DURATION, true);
	}

	/// <summary>
	/// The callback runs before Hide starts, so the caller handles the choice while the popup
	/// closes.
	/// </summary>
	public void OnClickButtonDouble()
	{
		if (onResult != null)
			onResult.Invoke(true);

		Hide();
		AudioManager.PlaySFX(SFX_UI.button_click);
	}

	public void OnClickButton()
	{
		if (onResult != null)
			onResult.Invoke(false);

		Hide();
		AudioManager.PlaySFX(SFX_UI.button_click);
	}
}

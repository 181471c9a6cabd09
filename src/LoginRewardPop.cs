/*
 * Shows the login reward calendar and works out the player's current day from lastLoginDay,
 * loginDay and CommonUtils.TodayCount. Init marks earlier days done and later days normal. Today's
 * cell is selected when the day is new, or done when it was already claimed. When the show
 * finishes, AutoSelect claims the selected cell without the player tapping it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginRewardPop : UEPopup
{
    [SerializeField] Text titleText;
    [SerializeField] Text btnText;
    [SerializeField] LoginRewardItem[] items;

    public static void ShowPopup()
    {
        var popup = GetInstantiateComponent<LoginRewardPop>("Prefabs/UI/Pop/LoginRewardPop");
        popup.Show();
    }

    public void Show()
    {
        base.Show(DEFAULT_TWEEN_DURATION, true);
        Init();
    }

    public void Hide()
    {
        base.Hide(DEFAULT_TWEEN_DURATION, true);
    }

    protected override void OnCompleteShow()
    {
        AutoSelect();
    }

    private void Init()
    {
        titleText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.UI_TITLE_LOGIN_REWARD);
        btnText.text = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);

        bool isNewDay = false;
        int loginDay = 0;

        // A lastLoginDay of zero means no claim has been made yet, so day 1 is selected.
        if (GameObjectSingleton<DataManager>.Instance.UserData.lastLoginDay == 0)
        {
            loginDay = 1;
            isNewDay = true;
        }
        else if (GameObjectSingleton<DataManager>.Instance.UserData.lastLoginDay < CommonUtils.TodayCount)
        {
            // A later day always advances by exactly one step, however many days have passed; for
            // example, loginDay 3 with a last claim on day 100 and today 104 gives loginDay 4.
            loginDay = GameObjectSingleton<DataManager>.Instance.UserData.loginDay + 1;
            isNewDay = true;
        }
        else
        {
            loginDay = GameObjectSingleton<DataManager>.Instance.UserData.loginDay;
            isNewDay = false;
        }

        // If loginDay is beyond every item's Day, all cells are marked done and none is selected,
        // so AutoSelect grants nothing.
        foreach (var item in items)
        {
            if(item.Day < loginDay)
            {
                item.SetDone();
            }
            else if(item.Day == loginDay)
            {
                if (isNewDay)
                    item.SetSelected(loginDay);
                else
                    item.SetDone();
            }
            else
            {
                item.SetNormal();
            }
        }
    }

    /// <summary>
    /// Runs from OnCompleteShow, after Init has chosen the selection; each selected item claims its
    /// own reward.
    /// </summary>
    private void AutoSelect()
    {
        foreach(var item in items)
        {
            if(item.IsSeleted)
            {
                item.OnClickItem();
            }
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The UI kit on the engine stand-in: popups, the recycling list and the tweens, run frame by frame.
public class UiKitTests
{
    [Fact]
    public void PopupsShowHideAndHideAllFollowHasPopup()
    {
        StandInDevice.Reset();
        bool yes = false;
        bool closed = false;
        MessagePop pop = MessagePop.ShowPopup("Notice", "Quit the game?", "Yes", () => yes = true, "No");
        // HasPopup turns true as soon as ShowPopup returns, before any frame runs.
        Assert.True(UEPopup.HasPopup);
        StandInDevice.RunSeconds(0.5f);
        Assert.Contains("titleText: Notice", StandInDevice.ScreenText());
        Assert.Contains("messageText: Quit the game?", StandInDevice.ScreenText());

        pop.OnClickButton1();
        Assert.True(yes);
        // The button runs its callback and clears HasPopup at once. The hide animation finishes
        // only after the following 0.5 s.
        Assert.False(UEPopup.HasPopup);
        StandInDevice.RunSeconds(0.5f);
        Assert.True(pop.CompleteHide);
        // Unity's overloaded equality reports a destroyed object as null.
        Assert.True(pop == null);

        MessagePop first = MessagePop.ShowPopup("One", "First", "OK");
        first.SetOnCompleteHide(() => closed = true);
        ToastPop.ShowPopup("Toast", ToastPop.Duration.NORMAL);
        StandInDevice.RunSeconds(0.5f);
        // HideAll closes both the message and the toast, and still fires the message's
        // complete-hide callback.
        UEPopup.HideAll();
        Assert.False(UEPopup.HasPopup);
        StandInDevice.RunSeconds(0.5f);
        Assert.True(closed);
        Assert.DoesNotContain("First", StandInDevice.ScreenText());

        ToastPop.ShowPopup("Bye", ToastPop.Duration.NORMAL);
        Assert.True(UEPopup.HasPopup);
        // A NORMAL toast closes by itself within three seconds.
        StandInDevice.RunSeconds(3f);
        Assert.False(UEPopup.HasPopup);
    }

    [Fact]
    public void ListContainerReusesItemsAndRefreshesThem()
    {
        StandInDevice.Reset();
        GameObject prefab = new GameObject("Item");
        prefab.AddComponent<UEExampleListItem>();
        GameObject label = new GameObject("Label");
        label.AddComponent<Text>();
        label.transform.SetParent(prefab.transform);
        prefab.SetActive(false);
        UEListContainer list = new GameObject("Content").AddComponent<UEListContainer>();
        string[] names = { "a", "b", "c" };

        // Binds three items, and the callback writes names[index] into each item's name.
        list.InitListData(prefab, 3, 1, 10f, null, (index, item) => ((UEExampleListItem)item).ItemName = names[index]);
        Assert.Equal(3, list.transform.childCount);
        GameObject firstItem = list.transform.GetChild(0).gameObject;
        Assert.True(firstItem.activeSelf);
        Assert.Equal("a", ((UEExampleListItem)firstItem.GetComponent<UEListComponent>()).ItemName);

        list.ClearList();
        Assert.False(firstItem.activeSelf);
        list.InitListData(prefab, 2, 1, 10f, null, (index, item) => ((UEExampleListItem)item).ItemName = names[index]);
        // Re-initialising with two items reuses the three existing children rather than creating
        // more. The extra child is left inactive.
        Assert.Equal(3, list.transform.childCount);
        Assert.Same(firstItem, list.transform.GetChild(0).gameObject);
        Assert.True(firstItem.activeSelf);
        Assert.False(list.transform.GetChild(2).gameObject.activeSelf);

        names[1] = "B";
        // RefreshAll re-runs the binder, so the changed array entry shows up.
        list.RefreshAll();
        Assert.Equal("B", list.transform.GetChild(1).GetComponent<UEExampleListItem>().ItemName);
    }

    [Fact]
    public void TweensReachTheirEndValues()
    {
        StandInDevice.Reset();
        new GameObject("SimpleTweenManager").AddComponent<SimpleTweenManager>();
        GameObject fx = new GameObject("Fx");
        CanvasGroup group = fx.AddComponent<CanvasGroup>();
        STweenAlpha alpha = fx.AddComponent<STweenAlpha>();
        STweenPositionY positionY = fx.AddComponent<STweenPositionY>();

        alpha.Begin(1f, 0f, SimpleTweenerEx.EasingType.LinearEasing);
        positionY.Begin(2f, 3f, SimpleTweenerEx.EasingType.LinearEasing);
        StandInDevice.RunSeconds(alpha.Duration / 2);
        // Halfway through the duration, a linear fade from 1 to 0 is near 0.5.
        Assert.InRange(group.alpha, 0.4f, 0.6f);
        StandInDevice.RunSeconds(alpha.Duration);
        Assert.Equal(0f, group.alpha);
        Assert.Equal(3f, fx.transform.position.y);

        SimpleTweener tweener = new SimpleTweener();
        tweener.Reset(1f, EasingObject.Linear, 0f, 0f);
        tweener.Delay(0.5f);
        // A 0.5 s delay out of a 0.75 s update leaves 0.25 s of a 1 s linear run, so the lerp is
        // 0.25.
        tweener.Update(0.75f);
        Assert.Equal(0.25f, tweener.LastLerp);
        // Overshooting the duration completes the tweener and clamps the lerp at 1.
        tweener.Update(2f);
        Assert.True(tweener.Completed);
        Assert.Equal(1f, tweener.LastLerp);
    }
}

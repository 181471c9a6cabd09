/*
 * Shows a popup that lists candidate heroes and passes the one the player picks to a callback.
 * ShowPopup builds the popup from its prefab, and Show stores the candidates and callback. Rows
 * are built only after the show animation finishes. Each row holds a reference back to the popup,
 * so a tap calls SelectHero, which stores the hero and hides the popup. The callback runs only
 * once the hide has completed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class AdvancemenetHeroSelectItem : UEListComponent {
    [SerializeField]
    private Image thumbImage;
    [SerializeField]
    private Image frameImage;

    private AdvancementHeroSelectPop pop;
    private HeroLiveData data;

    /// <summary>
    /// Keeps the popup and hero so a later tap can report back, and sizes both images to their
    /// sprites' native pixel size.
    /// </summary>
    public void SetData(AdvancementHeroSelectPop pop, HeroLiveData data) {
        this.pop = pop;
        this.data = data;
        thumbImage.sprite = ImageLoader.LoadHeroIcon(this.data.metaId);
        thumbImage.SetNativeSize();
        frameImage.sprite = ImageLoader.LoadHeroFrame(this.data.MetaData.attr, this.data.MetaData.star);
        frameImage.SetNativeSize();
    }

    public void OnClickThumb() {
        pop.SelectHero(data);
    }
}

public class AdvancementHeroSelectPop : UEPopup {
    [SerializeField] private Text titleText;
    [SerializeField] private Text guideText;
    [SerializeField] private ScrollRect listScrollRect;
    [SerializeField] private GameObject listItemPrefab;

    private UEListContainer listContainer;
    private List<HeroLiveData> candidates;
    private UnityAction<HeroLiveData> onSelectCallback;
    private HeroLiveData selected;

    public static void ShowPopup(List<HeroLiveData> candidates, UnityAction<HeroLiveData> onSelectCallback) {
        var pop = GetInstantiateComponent<AdvancementHeroSelectPop>("Prefabs/UI/Pop/AdvancementHeroSelectPop");
        pop.Show(candidates, onSelectCallback);
    }

    /// <summary>
    /// Only stores the arguments; the list is built later in OnCompleteShow, so both must be set
    /// before the show completes.
    /// </summary>
    public void Show(List<HeroLiveData> candidates, UnityAction<HeroLiveData> onSelectCallback) {
        base.Show();
        this.candidates = candidates;
        this.onSelectCallback = onSelectCallback;
    }

    public void SelectHero(HeroLiveData selected) {
        this.selected = selected;
        Hide();
    }

    protected override void OnCompleteShow() {
        base.OnCompleteShow();
        SetData();
    }

    protected override void OnCompleteHide() {
        // Passes whatever SelectHero stored, which is null if it was never called.
        onSelectCallback.Invoke(selected);
        base.OnCompleteHide();
    }

    void SetData() {
        titleText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_ADT_CHOOSE_TITLE);
        guideText.text = MetaDataLoader.Instance.GetLocalizeText(Localize.HERO_ADT_CHOOSE_GUIDE);
        InitList();
        // Stops any leftover scroll inertia and jumps to the top-left, since (0, 1) is the top in
        // ScrollRect's normalized space.
        listScrollRect.StopMovement();
        listScrollRect.normalizedPosition = new Vector2(0, 1);
    }

    void InitList() {
        // Reuses the container already on the content object, or adds one the first time.
        listContainer = listScrollRect.content.gameObject.GetComponent<UEListContainer>();
        if (listContainer == null) {
            listContainer = listScrollRect.content.gameObject.AddComponent<UEListContainer>();
        }

        // Clears the rows from any earlier build, then fills each row from candidates by index as
        // the container asks for it.
        listContainer.ClearList();
        listContainer.InitListData(listItemPrefab, candidates.Count, 5, 40, listScrollRect,
            (int index, UEListComponent item) => {
                var listItem = (AdvancemenetHeroSelectItem)item;
                listItem.SetData(this, candidates[index]);
            });
    }
}

/*
 * One advancement-material slot that is empty, closed, or holding a hero, and hands clicks back to
 * its owning UIHeroAdvancement. Init must run first to store the owner and reset the slot to
 * empty. SetClosed locks the slot, and SetMaterial fills or clears it. A click asks the owner to
 * add a material when the slot is empty and to remove it when filled, and is ignored while closed.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIHeroMaterialSlot : MonoBehaviour
{
    // ------------------------------------------------------------------------
    // members
    // ------------------------------------------------------------------------

    #region members (for editor binding)
    [SerializeField] private GameObject addObj = default;
    [SerializeField] private GameObject closeObj = default;
    [SerializeField] private GameObject thumbObj = default;
    [SerializeField] private Image thumb = default;
    #endregion


    // ------------------------------------------------------------------------
    // variables
    // ------------------------------------------------------------------------

    #region variables
    private UIHeroAdvancement advancement;
    /// <summary>
    /// Set only by SetClosed and cleared only by Init, so SetMaterial does not reopen a closed
    /// slot.
    /// </summary>
    private bool isClosed;
    private HeroLiveData data;
    #endregion


    // ------------------------------------------------------------------------
    // properties
    // ------------------------------------------------------------------------

    #region properties
    public HeroLiveData Material
    {
        get { return this.data; }
    }
    #endregion


    // ------------------------------------------------------------------------
    // methods
    // ------------------------------------------------------------------------

    #region methods
    public void Init(UIHeroAdvancement advancement)
    {
        this.advancement = advancement;
        this.addObj.SetActive(true);
        this.closeObj.SetActive(false);
        this.thumbObj.SetActive(false);
        // Clears any held material, so Material reads null after a reset.
        data = null;
        this.isClosed = false;
    }

    public void SetClosed()
    {
        this.closeObj.SetActive(true);
        this.addObj.SetActive(false);
        this.thumbObj.SetActive(false);
        this.isClosed = true;
    }

    /// <summary>
    /// Passing null clears the slot back to the add icon. closeObj is left as it is in both cases.
    /// </summary>
    public void SetMaterial(HeroLiveData data)
    {
        this.data = data;
        if (this.data == null)
        {
            // clear
            this.thumbObj.SetActive(false);
            this.addObj.SetActive(true);
        }
        else
        {
            // set
            this.thumbObj.SetActive(true);
            this.addObj.SetActive(false);
            this.thumb.sprite = ImageLoader.LoadHeroIcon(this.data.metaId);
            this.thumb.SetNativeSize();
        }
    }
    #endregion


    #region methods (for editor binding)
    public void OnClickSlot()
    {
        if (this.isClosed)
        {
            return;
        }

        if (this.data == null)
        {
            // Passes this slot so the owner knows which one to fill or empty.
            this.advancement.RequestAddMaterial(this);
        }
        else
        {
            this.advancement.RequestRemoveMaterial(this);
        }
    }
    #endregion
}

/*
 * A hero icon cell in ProfilePicSelectPop's list. SetData stores the owning popup and the hid,
 * loads the icon and shows the selected mark only when the popup reports this hid as chosen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#region

using Newtonsoft.Json;

#endregion

public class ProfileThumbItem : UEListComponent
{
	#region Inspector Variables

	[SerializeField]
	Image thumbImage;

	[SerializeField]
	Image selected;

	#endregion

	#region Members
	ProfilePicSelectPop pop;
	int hid;
	#endregion

	#region Public Methods
	public void SetData(ProfilePicSelectPop pop, int hid, bool selected)
	{
		this.pop = pop;
		this.hid = hid;
		thumbImage.sprite = ImageLoader.LoadHeroIcon(hid);
		thumbImage.SetNativeSize();
		this.selected.enabled = selected;
	}
	/// <summary>
	/// The popup redraws every cell on selection, so this cell's mark changes through SetData
	/// rather than here.
	/// </summary>
	public void OnClickThumb()
	{
		pop.SelectHero(hid);
	}
	#endregion
	#region Private Methods

	#endregion
}

/*
 * One row of the profile's hero stat list. SetData copies a stat name and four preformatted values
 * (green, red, blue and gold) into its labels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
#region

using Newtonsoft.Json;

#endregion

public class ProfileHeroStatItem : UEListComponent
{
	#region Inspector Variables

	[SerializeField]
	Text nameText;

	[SerializeField]
	Text greenText;	
	[SerializeField]
	Text redText;	
	[SerializeField]
	Text blueText;
	[SerializeField]
	Text goldText;


	#endregion

	#region Public Methods
	public void SetData(string name, string green, string red, string blue, string gold)
	{
		nameText.text = name;
		greenText.text = green;
		redText.text = red;
		blueText.text = blue;
		goldText.text = gold;
	}
	#endregion
}

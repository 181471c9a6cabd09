/*
 * One row of the profile statistics list. SetData writes a ready-made label and value into its two
 * Text fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
#region

using Newtonsoft.Json;

#endregion

public class ProfileStatisticsItem : UEListComponent
{
	#region Inspector Variables

	[SerializeField]
	Text nameText;

	[SerializeField]
	Text valueText;

	#endregion

	#region Public Methods
	public void SetData(string name, string value)
	{
		nameText.text = name;
		valueText.text = value;
	}
	#endregion
}

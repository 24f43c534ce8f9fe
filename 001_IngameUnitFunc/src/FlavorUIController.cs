/*
 * Adds the unit's flavor note text on top of the shared unit-status setup, using the text
 * component fetched in Awake.
 */
using UnityEngine;

public class FlavorUIController : UnitStatusBaseController
{
	[SerializeField]
	private GameObject descriptionObj;

	private TextMeshController description;

	private void Awake()
	{
		description = GameObjectHelper.GetComponent<TextMeshController>(descriptionObj);
	}

	public void Setup(UnitMasterModel masterModel)
	{
		base.Setup(masterModel);
		description.Text = masterModel.Text.Note;
	}
}

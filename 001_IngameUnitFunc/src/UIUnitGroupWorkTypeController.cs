/*
 * Shows a role badge from the WorkType setter: Leader and Friend or Guest each switch the sprite
 * to their own named icon and show it, and any other value hides it. The value is stored before
 * the display changes.
 */
using UnityEngine;

public class UIUnitGroupWorkTypeController : MonoBehaviour
{
	[SerializeField]
	private tk2dSprite workTypeSprite;

	private UnitGroupWorkType workType;

	public UnitGroupWorkType WorkType
	{
		get { return workType; }
		set
		{
			workType = value;

			switch (value)
			{
				case UnitGroupWorkType.Leader:
					workTypeSprite.gameObject.SetActive(true);
					workTypeSprite.SetSprite("common_icon_21");
					break;

				case UnitGroupWorkType.Friend:
				case UnitGroupWorkType.Guest:
					workTypeSprite.gameObject.SetActive(true);
					workTypeSprite.SetSprite("common_icon_22");
					break;

				default:
					workTypeSprite.gameObject.SetActive(false);
					break;
			}
		}
	}
}

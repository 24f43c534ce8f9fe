/*
 * Holds inspector references for a map quest banner: name and level labels, bonus text, public,
 * private and delete buttons, and an icon sprite, with no behaviour of its own.
 */
using UnityEngine;

namespace QuestSelect
{
	public class QuestMapBannerController : MonoBehaviour 
	{
		[SerializeField]
		ShadowTextController nameLabel;
		[SerializeField]
		ShadowTextController levelLabel;
		[SerializeField]
		TextMesh bonus;
		[SerializeField]
		GameObject publicObj;
		[SerializeField]
		GameObject bannerObj;
		[SerializeField]
		GameObject publicButton;
		[SerializeField]
		GameObject privateButton;
		[SerializeField]
		GameObject deleteButton;
		[SerializeField]
		tk2dSprite iconSprite;
		
	}
}

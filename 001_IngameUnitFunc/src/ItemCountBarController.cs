/*
 * Parents the bar, shows the item's sprite and a formatted name-and-count label, then slides the
 * bar in from x = -700 over 0.4 s; components are looked up on each Set.
 */
using UnityEngine;

public class ItemCountBarController : MonoBehaviour
{
	[SerializeField]
	GameObject iconObj;
	[SerializeField]
	GameObject countObj;

	tk2dSprite iconSprite;
	TextMesh countLabel;

	public void Set (Transform parent, int itemId, int itemCount)
	{
		transform.parent = parent;
		transform.localPosition = Vector3.zero;

		iconSprite = GameObjectHelper.GetComponent<tk2dSprite>(iconObj);
		countLabel = GameObjectHelper.GetComponent<TextMesh>(countObj);

		var itemMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId);
		BundleSpriteSwitcher.AddComponentTo(iconSprite).SwitchByItemSpriteName(itemMaster.SpriteName, null);
		countLabel.text = string.Format(TextHelper.Get(19010), itemMaster.Name, itemCount);


		var sic = GameObjectHelper.GetComponent<UISlideController>(this.gameObject);
		sic.StartCutin (new Vector3(-700,0,0),0.4f );
	}
}

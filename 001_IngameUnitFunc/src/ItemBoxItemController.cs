/*
 * Displays one item-box row: a common icon, the item name, its description and the count held.
 * Awake creates the icon under iconObj and caches the labels, so Setup depends on it.
 */
using UnityEngine;

public class ItemBoxItemController : MonoBehaviour
{
	[SerializeField]
	GameObject iconObj;
	CommonIconController icon;

	[SerializeField]
	GameObject nameTextObj;
	TextMeshController nameText;

	[SerializeField]
	GameObject descriptionTextObj;
	TextMeshController descriptionText;

	[SerializeField]
	GameObject countTextObj;
	TextMeshController countText;

	tk2dBaseSprite[] sprites;

	TextMeshController[] texts;

	public UserItemModel ItemModel{ get; private set; }

	void Awake()
	{
		nameText = GameObjectHelper.GetComponent<TextMeshController>(nameTextObj);
		descriptionText = GameObjectHelper.GetComponent<TextMeshController>(descriptionTextObj);
		countText = GameObjectHelper.GetComponent<TextMeshController>(countTextObj);

		sprites = base.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		texts = base.gameObject.GetComponentsInChildren<TextMeshController>();

		icon = UIFactory.CreateCommonIcon();
		icon.transform.parent = iconObj.transform;
		icon.transform.localPosition = Vector3.zero;
	}

	public void Setup(UserItemModel itemModel)
	{
		ItemModel = itemModel;
		// A null model is stored but leaves the previous display untouched.
		if (itemModel == null)
		{
			return;
		}
		ItemMasterModel master = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemModel.itemId);

	    icon.Setup(itemModel.itemId, itemModel.count, (System.Action<PlayerUnitModel>)null);	//アイテムアイコンの表示用

		nameText.Text = master.name;
		descriptionText.Text = master.description.InsertReternForMultiLine (26);
		// Counts above 9999 show as 9999 in red, e.g. 12000 displays as red "9999".
		countText.Text = Mathf.Min(itemModel.count, 9999).ToString();
		countText.Color = itemModel.count <= 9999 ? Color.white : Color.red;

        // The count is shown only by the row's own label, not by the icon.
        icon.IsShowCount(false); //アイテムの所持数は非表示

    }

	void TriggerItem()
	{
		
	}
}

/*
 * Renders one home message row: its time, its text, and an icon and name for the attached unit or
 * item. Set must run before either trigger, since they read the stored model and callbacks.
 * TriggerReceive hands back the model with the shown name, and TriggerUnit builds a unit model
 * from the item id and count.
 */
using UnityEngine;

public class HomeMessageController : MonoBehaviour
{
	[SerializeField]
	GameObject nameObj;
	[SerializeField]
	GameObject messageObj;
	[SerializeField]
	GameObject timeObj;
	[SerializeField]
	GameObject iconParent;

	TextMesh nameLabel;
	TextMesh messageLabel;
	TextMesh timeLabel;

	HomeOperation.MessageModel model;
	string messageName;

	System.Action<HomeOperation.MessageModel,string> receive;
	System.Action<PlayerUnitModel> detail;

	public void Awake()
	{
		nameLabel = GameObjectHelper.GetComponent<TextMesh>(nameObj);
		messageLabel = GameObjectHelper.GetComponent<TextMesh>(messageObj);
		timeLabel = GameObjectHelper.GetComponent<TextMesh>(timeObj);
	}

	public void Set(GameObject content, int offset,HomeOperation.MessageModel _model, System.Action<HomeOperation.MessageModel,string> _receive, System.Action<PlayerUnitModel> _detail)
	{
		if (content != null)
		{
			transform.parent = content.transform;
			transform.localPosition = new Vector3(0, -offset, 0);
		}

		model = _model;
		receive = _receive;
		detail = _detail;

		System.DateTime origin = new System.DateTime (1970, 1, 1, 9, 0, 0, System.DateTimeKind.Utc);
		// messageAt is in milliseconds; multiplying by 10000 turns it into 100 ns ticks, so 1000
		// ms adds 10,000,000 ticks, or one second, to the origin.
		System.DateTime conv = new System.DateTime (origin.Ticks + (model.messageAt * 10000), System.DateTimeKind.Local);

		timeLabel.text = conv.ToString ("yyyy/MM/dd\nHH:mm");
		messageLabel.text = model.message.Replace ("¥n", "\n");

		var icon = UIFactory.CreateCommonIcon();
		icon.Setup(model.itemId, model.itemNum, iconParent.transform, (res) => { });

		// 接頭辞で判定して、アイテム名、ユニット名を決定
		switch (MasterDataId.GetMasterDataType(model.itemId) * 10000)
		{
		case 10000:
			var unit = new PlayerUnitModel(0, model.itemId, model.itemNum, 0);
			nameLabel.text = unit.Master.name;
			icon.ActiveOption(CommonIconController.CommonIconOption.Level, true);
			icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
			break;
		case 0:
			var item = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(model.itemId);
			nameLabel.text = item.name;
			break;
		}
		// unitのレイヤー変更
		icon.SetLayer(7,"Menu");  


		// The resolved name is stored so that TriggerReceive can report what was shown.
		messageName = nameLabel.text;
	}

	void TriggerReceive()
	{
		receive(model,messageName);
	}

	void TriggerUnit()
	{
		var unitBaseModel = new PlayerUnitBaseModel ();
		// itemNum is used as the level, matching the unit case in Set.
		unitBaseModel.level = model.itemNum;
		unitBaseModel.unitId = model.itemId;
		var userUnitModel = new PlayerUnitModel (unitBaseModel);

		detail (userUnitModel);
	}
}

/*
 * Fills one row of a friend list. Awake caches the text, icon and sprite components, and Set
 * places the row under a content object and fills it from a friend model. A null model sets up
 * only a fixed placeholder icon; otherwise the row shows the name, emblem, leader icon, time since
 * login and a remaining-count sprite. The model and select callback are kept for TriggerSelect,
 * which passes the model back.
 */
using UnityEngine;
using System;

public class MapFriendController : MonoBehaviour
{
	[SerializeField]
	GameObject nameObj;
	[SerializeField]
	GameObject levelObj;
	[SerializeField]
	GameObject loginObj;
	[SerializeField]
	GameObject iconObj;
	[SerializeField]
	GameObject emblemNameObj;
	[SerializeField]
	GameObject emblemSpNameObj;
	TextMesh nameLabel;
	TextMesh levelLabel;
	TextMesh loginLabel;

	TextMesh emblemNameText;
	TextMesh emblemSpNameText;

	PrefabInPrefab iconPrefab;
	
	[SerializeField]
	GameObject countReaminObj;
	tk2dSprite countReaminSprite;

	Action<MapOperation.MapFriendModel> whenSelect;
	MapOperation.MapFriendModel model;

	#region Setup
	void Awake()
	{
		// Set uses these cached components, so Awake must run before Set.
		GameObjectHelper.GetComponent<TextMesh>(nameObj, out nameLabel);
		GameObjectHelper.GetComponent<TextMesh>(levelObj, out levelLabel);
		GameObjectHelper.GetComponent<TextMesh>(loginObj, out loginLabel);
		GameObjectHelper.GetComponent<PrefabInPrefab>(iconObj, out iconPrefab);
		GameObjectHelper.GetComponent<tk2dSprite>(countReaminObj, out countReaminSprite);
		GameObjectHelper.GetComponent<TextMesh>(emblemNameObj, out emblemNameText);
		GameObjectHelper.GetComponent<TextMesh>(emblemSpNameObj, out emblemSpNameText);
	}

	public void Set(GameObject content, int offset, MapOperation.MapFriendModel _model, Action<MapOperation.MapFriendModel> select)
	{
		this.model = _model;
		this.whenSelect	= select;

		if (content != null)
		{
			transform.parent = content.transform;
			// The offset counts downward in local units: offset 40 places the row at y = -40.
			transform.localPosition = new Vector3(0f, -offset, 0f);
		}

		if (_model == null)
		{
			var blankIcon = iconPrefab.GetComponentFromChild<CommonIconController>();
			blankIcon.Setup(10001, 1, Vector3.zero, res =>
				{
					MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(res, null);
				});
			blankIcon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
			blankIcon.SetLayer(7, "Menu");
			// Returning here leaves the name, emblem, login and count labels as they were.
			return;
		}

		nameLabel.text = _model.playerName;
		// With isLockEmblem true and a non-zero emblem id, the text goes to the special label and
		// the normal one is cleared; otherwise the normal label gets it, including for emblem id
		// 0.
		if (BoolHelper.ToBool(model.isLockEmblem) && model.emblemId != 0)
		{
			emblemSpNameText.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(model.emblemId, model.playerLevel);
			emblemNameText.text = string.Empty;
		}
		else
		{
			emblemNameText.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(model.emblemId, model.playerLevel);
			emblemSpNameText.text = string.Empty;
		}
		var icon = iconPrefab.GetComponentFromChild<CommonIconController>();
		icon.Setup(_model.leaderId, _model.leaderLevel, _model.leaderFusion, Vector3.zero, res =>
			{
				MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(res, null);
			});
		icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
		icon.ActiveOption(CommonIconController.CommonIconOption.Level, true);

		var diff = _model.LoginTimeSpan;
		// The time since login is formatted by ToAutoYMDHM, followed by a fixed localized suffix.
		loginLabel.text = diff.ToAutoYMDHM() + TextHelper.Get(10010);

		// countRemain indexes the sprite name table directly, so it must lie within that table's
		// range.
		countReaminSprite.SetSprite(Constants.FriendMapCountRemain_SpriteNames[model.countRemain]);

		icon.SetLayer(7, "Menu");
	}
	#endregion

	void TriggerSelect()
	{
		// For a placeholder row the stored model is null, and that null is what the callback
		// receives.
		if (whenSelect != null) whenSelect(model);
	}
}

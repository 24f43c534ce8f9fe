/*
 * Fills one row of a friend list with a player's name, emblem text, leader unit icon and time
 * since last login. The row is wired to consent and cancel callbacks that receive the row's
 * FriendModel. Awake must run before Set, because Set writes into the labels and the two-slot
 * callback array that Awake creates.
 */
using UnityEngine;

namespace FriendList {

	public class FriendConsentController : MonoBehaviour {
		[SerializeField] GameObject nameObj;
		[SerializeField] GameObject emblemObj;
		[SerializeField] GameObject lockEmblemObj;
		[SerializeField] GameObject loginObj;
		[SerializeField] GameObject iconObj;

		TextMesh nameLabel;
		TextMesh emblemLabel;
		TextMesh lockEmblemLabel;
		TextMesh loginLabel;

		PrefabInPrefab iconPrefab;


		[SerializeField] GameObject consentBtnObj;


		/// <summary>
		/// Slot 0 holds the consent callback and slot 1 the cancel callback.
		/// </summary>
		System.Action<FriendOperation.FriendModel>[] whenButton;
		System.Action<PlayerUnitModel> whenIcon;

		FriendOperation.FriendModel model;


		void Awake() {
			nameLabel = GameObjectHelper.GetComponent<TextMesh>(nameObj);
			emblemLabel = GameObjectHelper.GetComponent<TextMesh>(emblemObj);
			lockEmblemLabel = GameObjectHelper.GetComponent<TextMesh>(lockEmblemObj);
			loginLabel = GameObjectHelper.GetComponent<TextMesh>(loginObj);
			iconPrefab = GameObjectHelper.GetComponent<PrefabInPrefab>(iconObj);
			whenButton = new System.Action<FriendOperation.FriendModel>[2];
		}

		public void Set(GameObject content, int offset,  FriendOperation.FriendModel _model, System.Action<FriendOperation.FriendModel> consent, System.Action<FriendOperation.FriendModel> cancel, System.Action<PlayerUnitModel> _whenIcon) {
			model = _model;

			whenButton[0] = consent;
			whenButton[1] = cancel;
			whenIcon = _whenIcon;

			// Rows are stacked downward: an offset of 120 puts this row at y = -120 under content.
			if(content != null) {
				transform.parent = content.transform;
				transform.localPosition = new Vector3(0.0f, -offset);
			}
			// With a null model the callbacks and position are still stored, but every label keeps
			// its previous text.
			if(_model == null) { return; }

			nameLabel.text = _model.playerName;
			// A locked emblem shows its text in the lock label and empties the normal one;
			// otherwise the reverse.
			if(BoolHelper.ToBool(model.isLockEmblem) && model.emblemId != 0) {
				lockEmblemLabel.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(model.emblemId, _model.playerLevel);
				emblemLabel.text = string.Empty;
			} else {
				emblemLabel.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(model.emblemId, _model.playerLevel);
				lockEmblemLabel.text = string.Empty;
			}

			PlayerUnitModel unit = new PlayerUnitModel(0, _model.leaderId, _model.leaderLevel, _model.leaderFusion);
			CommonIconController icon = iconPrefab.GetComponentFromChild<CommonIconController>();
			icon.Setup(_model.leaderId, _model.leaderLevel, _model.leaderFusion,
			           Vector3.zero, res => {
				MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav (res, null);
			});
			icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
			icon.IsShowCount(false);
			icon.SetLayer(7, "Menu");

			System.TimeSpan time = _model.LoginTimeSpan;
			// Only the largest whole unit is shown: 1 day 5 hours gives days, 0 days 3 hours gives
			// hours, and under an hour gives minutes.
			if(time.Days > 0) {
				loginLabel.text = time.Days + TextHelper.Get(10003) + TextHelper.Get(10010);
			}else if(time.Hours > 0) {
				loginLabel.text = time.Hours + TextHelper.Get(10004) + TextHelper.Get(10010);
			}else{
				loginLabel.text = time.Minutes + TextHelper.Get(10005) + TextHelper.Get(10010);
			}


			// A null consent callback grays the consent button out.
			if(consent == null) {
				GameObjectHelper.GetComponentWithAssert<UIButtonGrayout>(consentBtnObj).Grayout(true);
			}
		}

		void TriggerConsent() {
			whenButton[0](model);
		}
		void TriggerCancel() {
			whenButton[1](model);
		}

		void TriggerIcon() {
			// Builds the leader unit from the model's player and leader fields for the icon
			// callback.
			whenIcon(new PlayerUnitModel(model.playerId, model.leaderId, model.leaderLevel, model.leaderFusion));
		}
	}
}

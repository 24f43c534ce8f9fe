/*
 * Shows a quest deck through a unit group inside a nested prefab, either as a fixed ranking deck
 * or as a player deck with an optional support unit. Init finds the unit group on first use, and
 * both Setup overloads call it before drawing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuestSelect {
	public class QuestDeckController : MonoBehaviour {
				#region ui
				[SerializeField]GameObject unitGroupPrefab;
				PrefabInPrefab unitGroupPrefabInPrefab;
				#endregion

				UIUnitGroup1Controller unitGroup;

				void Awake() {
						unitGroupPrefabInPrefab = GameObjectHelper.GetComponent<PrefabInPrefab>(unitGroupPrefab);
				}

				void Init() {
						if (unitGroup == null) {
									unitGroup = unitGroupPrefabInPrefab.GetComponentFromChild<UIUnitGroup1Controller>();
						}
				}

				public void Setup(FixedDeckModel deck) {
						Init();
						unitGroup.SetupForTechquestRanking(deck.GetPlayerUnits());
				}

				public void Setup(UnitDeckModel deckModel, PlayerUnitModel support) {
						Init();

						UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
						List<PlayerUnitModel> units = ListHelper.Map(deckModel.Uids,
						                                             (uid) => user.GetUnit(uid));

						// The support is shown at no more than the floor of the average level of
						// the deck's non-null units. For example, levels 10, 20 and 25 average
						// 18.33, so a level 30 support shows 18 and the capped flag is true. With
						// no non-null units the level is left unchanged.
						if (support != null) {
									int miniLevel = support.level;
									int joined = 0;
									int sum = 0;
									foreach (var unit in units) {
												if (unit != null) {
															joined++;
															sum += unit.level;
												}
									}
									if (joined > 0) {
												miniLevel = (int)Mathf.Min(support.level, Mathf.Floor(sum / (float)joined));
									}

									PlayerUnitModel displayingSupport = new PlayerUnitModel(support);
									displayingSupport.level = miniLevel;
									unitGroup.SetupForQuestStart(units, displayingSupport, support.level != miniLevel);
						} else {
									unitGroup.SetupForQuestStart(units, null, false);
						}
				}
	}
}

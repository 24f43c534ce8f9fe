/*
 * Shows one deck's units in a menu window and marks whether the deck is waiting for rescue or
 * already rescued. Awake caches the overlay sprite, the nested unit-group prefab holder and its
 * colour collection, so Setup must run after Awake. Setup stores the model, fetches the unit group
 * on first use only, and fills it with the current user's units looked up by the deck's uids. It
 * then resets the colours and applies the rescue state to the overlay icon and brightness.
 */
using System;
using UnityEngine;

[Obsolete]
public class UnitDeckWindowController : MonoBehaviour
{

	private const int SortingOrder = 2;

	[SerializeField]
	private GameObject waitingRoot;

	[SerializeField]
	private GameObject waitingSpriteObj ;
	private tk2dSprite waitingSprite;

	[SerializeField]
	private GameObject unitGroupPrefab;
	private PrefabInPrefab unitGroupPrefabInPrefab;
	private UIUnitGroup1Controller unitGroup;

	private UnitDeckModel deckModel;
	private ColoredObjectCollection coloredColle;

	private void Awake()
	{
		this.waitingSprite = GameObjectHelper.GetComponent<tk2dSprite>(this.waitingSpriteObj);
		this.unitGroupPrefabInPrefab = GameObjectHelper.GetComponent<PrefabInPrefab>(this.unitGroupPrefab);
		this.coloredColle = GameObjectHelper.GetComponent<ColoredObjectCollection>(this.unitGroupPrefab);
	}

	public void Setup(UnitDeckModel _deckModel)
	{
		this.deckModel = _deckModel;

		var user = SingletonMonoBehaviour<UserManager>.Instance.User;

		// The unit group and its sorting order are set only on the first Setup; later calls reuse
		// the same controller.
		if (this.unitGroup == null)
		{
			this.unitGroup = this.unitGroupPrefabInPrefab.GetComponentFromChild<UIUnitGroup1Controller>();
			GameObjectHelper.SetSortingOrderRecursively(this.unitGroup.gameObject, SortingOrder);
		}
		this.unitGroup.SetupForMenu(ListHelper.Map(this.deckModel.Uids, uid => user.GetUnit(uid)));

		// Reset comes first so each Setup starts from the collection's reset state before the
		// brightness for this deck is applied.
		this.coloredColle.Reset();

		// 救助中保留中かどうか
		switch (this.deckModel.rescue)
		{
			case (int)Types.RescueType.WaitingForRescue:
				this.waitingRoot.SetActive(true);
				this.waitingSprite.SetSprite("unit_organize_icon_06");
				this.coloredColle.SetBrightness(0.5f);
				break;

			case (int)Types.RescueType.RescueDone:
				this.waitingRoot.SetActive(true);
				this.waitingSprite.SetSprite("unit_organize_icon_05");
				this.coloredColle.SetBrightness(0.5f);
				break;

			// Any other rescue value hides the overlay and restores full brightness.
			default:
				this.waitingRoot.SetActive(false);
				this.coloredColle.SetBrightness(1.0f);
				break;
		}
	}
}

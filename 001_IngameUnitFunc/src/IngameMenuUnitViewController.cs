/*
 * Unit menu page that, on activation, finds the unit group UI in its embedded prefab and parents
 * it at zero offset under unitGroupAnchor. Its two Setup overloads forward either a progress model
 * or a unit group to that UI. Start also calls OnActivated, so activation can run more than once
 * when a caller activates the page directly.
 */
using System;
using UnityEngine;

public class IngameMenuUnitViewController : MenuViewController
{
	private UIUnitGroup1Controller
		uiUnitGroup;

	[SerializeField]
	private Transform
		unitGroupAnchor;

	[SerializeField]
	private PrefabInPrefab
		uiUnitGroupPrefab;

	////////////////////////

	protected override float MenuOutDuration
	{
		get { return 0.0f; }
	}

	private void Start()
	{
		OnActivated(null);
	}

	public override void OnActivated(Action whenFinished)
	{
		base.OnActivated(null);

		// 追加コンポーネントの初期化

		uiUnitGroup = uiUnitGroupPrefab.GetComponentFromChild<UIUnitGroup1Controller>();

		uiUnitGroup.transform.parent = unitGroupAnchor;
		uiUnitGroup.transform.localPosition = Vector3.zero;

		Util.Invoke(whenFinished);
	}

	////////////////////////
	// for debug pattern.

	public static IngameProgressModel CreateDummy()
	{
		// Test data: five own units with unit ids 10001..10005, each copied into a quest
		// player-unit piece that pairs its id with its unitId.
		var progress = new IngameProgressModel();

		// プレイヤーチームユニットをダミー作成

		for(int i = 0; i < 5; i++)
		{
			var ownUnit = new PlayerUnitBaseModel();

			ownUnit.unitId = 10001 + i;  // id = 10001 〜 10005
			progress.preStartInfo.ownUnits.Add(ownUnit);
		}

		// progress.quest.playerUnits には、preStartInfo.ownUnits の情報を移し変える。

		foreach(var playerUnit in progress.preStartInfo.ownUnits)
		{
			var piece = new IngameProgress.PlayerUnitPiece();

			piece.playerUnitId = playerUnit.id;
			piece.unitId = playerUnit.unitId;

			progress.quest.playerUnits.Add(piece);
		}

		return progress;
	}

	////////////////////////

	public void Setup(IngameProgressModel progress)
	{
		uiUnitGroup.Setup(progress);
	}

	public void Setup(IngameUnitGroup unitGroup)
	{
		uiUnitGroup.Setup(unitGroup);
	}
}

using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What the in-game scene's floor start takes back when a quest left in the scene is loaded again: its floor as it was left (the
/// pieces, the chests, the party's HP and place), its bonus box through the resume branch, and the treasure rooms already chosen, which a
/// new rule must not choose again.</summary>
public class IngameResumeTests
{
	static GameRuleManager Rules { get { return SingletonMonoBehaviour<GameRuleManager>.Instance; } }

	/// <summary>The player leaves the scene (the HUD's suspend), then the app comes back: the save data is read again and the quest restarted
	/// through the start screen's QuestRestartStream answered Yes; the resumed scene's first floor loaded.</summary>
	static IngameSceneController LeaveAndResume(IngameSceneController scene)
	{
		scene.GameSuspended();
		SingletonMonoBehaviour<SaveManager>.Instance.Load();
		QuestServerTests.AfterConfirm(QuestServerTests.StartView(), "QuestRestartStream");
		RebootPathTests.CaptureLog(() => Assert.True(EngineLoop.RunUntil(() => IngameSceneController.Instance != scene && IngameSceneController.Instance != null, 60)));
		var resumed = IngameSceneController.Instance;
		IngameFloorStartTests.RunFloorStart(resumed, 0);
		return resumed;
	}

	/// <summary>The pieces on the scene's floor but the party's and those the game counts dead: id, kind, place and HP.</summary>
	static string[] Left(IngameSceneController scene)
	{
		return scene.unitManager.pieces.Values.Where(p => !p.IsPlayerSide && !scene.rule.deadPieceIds.Contains(p.StagePieceId))
			.Select(p => p.StagePieceId + " " + p.GetType().Name + " " + p.GridPos.x + "," + p.GridPos.y + " " + p.Hp).ToArray();
	}

	[Fact]
	public void AQuestLeftInTheSceneResumesItsFloorAsItWasLeftWithItsBoxAndItsUsedTreasureRooms()
	{
		using (var server = QuestServerTests.BootPastTutorial()) {
			QuestIngameConcepts.StartOperationResult res;
			var scene = IngameFloorStartTests.StartQuest(out res);
			// The floor's box as a slot leaves it: the item in the PLUSV box.
			var endRoom = IngameState.FloorArguments.endRoom;
			endRoom.bonusItemId = 101;
			endRoom.bonusItemNum = 2;
			endRoom.bonusKind = MapBonusKind.Item;
			endRoom.button = new BattleManager.BonusButton { itemId = 101, itemNum = 2, bonusKind = MapBonusKind.Item, visual = Defs.BonusBoxVisual.PLUSV };

			// The leader steps onto the chest and opens it, kills one enemy and is hit by another (with the attack the leader has), as the
			// game's logic has it.
			var leader = scene.unitManager.ownUnit;
			var chest = scene.unitManager.pieces.Values.OfType<IngameTreasurePieceController>().First(t => t.isInbox);
			scene.stage.MoveUnit(leader, chest.GridPos);
			scene.UnitLogicOverPiece(chest.StagePieceId);
			var enemies = scene.unitManager.GetEnemyUnits().ToList();
			var killed = enemies[0];
			var alive = enemies[1];
			var attack = leader.SelectedNAct.FirstFunc;
			killed.AddDamage(leader, DamageInfo.Create(leader, attack, killed, killed.HpMax * 100));
			leader.AddDamage(alive, DamageInfo.Create(alive, attack, leader, 100));
			Assert.True(killed.IsDead);
			var left = Left(scene);
			var hps = scene.unitManager.ownUnitGroup.units.Select(u => u.Hp).ToList();
			var place = leader.GridPos;

			var resumed = LeaveAndResume(scene);

			// The floor as it was left: the chest opened and the enemy killed stay so, the other pieces keep their ids, places and HP (the
			// items dropped since among them), and the party its HP and place.
			Assert.DoesNotContain(resumed.unitManager.pieces.Values.OfType<IngameTreasurePieceController>(), t => t.isInbox && t.GridPos == chest.GridPos);
			Assert.DoesNotContain(resumed.unitManager.GetEnemyUnits(), u => u.StartGridPos == killed.StartGridPos);
			Assert.Equal(left, Left(resumed));
			Assert.Equal(hps, resumed.unitManager.ownUnitGroup.units.Select(u => u.Hp));
			Assert.Equal(place, resumed.unitManager.ownUnit.GridPos);

			// The resume branch took the kept box and marked the floor's item got.
			var box = IngameState.FloorArguments.endRoom;
			Assert.NotSame(endRoom, box);
			Assert.Equal(MapConst.BONUS_BOX_ITEM_CNT, box.transformValue);
			Assert.True(Rules.StagePrepare.progress.PlayerQuestLog.MapLimitedItemGotRecord.IsCleard(0));

			// The floor's treasure room, chosen once the quest's floor reached it; the next resume's rule knows it and takes another.
			var label = resumed.rule.ConceptModel.SlotLabel;
			var chosen = resumed.rule.treasureDropRoomId;
			Assert.NotEqual(0, chosen);
			var again = LeaveAndResume(resumed);
			Assert.Contains(chosen, again.rule.roomHistogram.result[label]);
			Assert.NotEqual(chosen, again.rule.treasureDropRoomId);
		}
	}
}

using UnityEngine;
using Xunit;

/// <summary>What the in-game scene's floor start takes back when a quest left in the scene is loaded again: its floor's bonus box through the
/// resume branch, and the treasure rooms already chosen, which a new rule must not choose again.</summary>
public class IngameUndoneTests
{
	static GameRuleManager Rules { get { return SingletonMonoBehaviour<GameRuleManager>.Instance; } }

	static IngameProgressManager Progresses
	{
		get { return SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance; }
	}

	/// <summary>The player leaves the scene (the HUD's suspend), then the app comes back: the save data is read again and the quest restarted
	/// as QuestStartViewController's restart does; the resumed scene's first floor loaded.</summary>
	static IngameSceneController LeaveAndResume(IngameSceneController scene)
	{
		scene.GameSuspended();
		SingletonMonoBehaviour<SaveManager>.Instance.Load();
		var progress = Progresses.GetByDeckId(1);
		Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestQuestRestart(1, progress.state == 2)));
		Rules.StagePrepare.Clear();
		Rules.StagePrepare.progress = progress;
		RebootPathTests.CaptureLog(() => {
			Rules.GotoIngame();
			Assert.True(EngineLoop.RunUntil(() => IngameSceneController.Instance != scene && IngameSceneController.Instance != null, 60));
		});
		var resumed = IngameSceneController.Instance;
		IngameFloorStartTests.RunFloorStart(resumed, 0);
		return resumed;
	}

	[Fact]
	public void AQuestLeftInTheSceneResumesItsFloorWithItsBoxAndItsUsedTreasureRooms()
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

			var resumed = LeaveAndResume(scene);

			// The resume branch took the kept box with its look and marked the floor's item got.
			var box = IngameState.FloorArguments.endRoom;
			Assert.NotSame(endRoom, box);
			Assert.Equal(101, box.bonusItemId);
			Assert.Equal(Defs.BonusBoxVisual.PLUSV, box.button.visual);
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

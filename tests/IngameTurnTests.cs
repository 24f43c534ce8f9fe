using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The party's turns on a quest's floor in the in-game scene (its prefab stood in for as in IngameFloorStartTests), played through
/// the game's own input.</summary>
public class IngameTurnTests
{
	/// <summary>Runs frames until the scene waits for the party's input, a tap's walk over; a question on the way (the stairs') is answered No.</summary>
	static bool WaitForInput(IngameSceneController scene)
	{
		var input = typeof(IngameSceneController).GetField("waitInputSubState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene);
		var walks = typeof(IngameSceneState.WaitInputSubState).GetField("isTapMove", BindingFlags.Instance | BindingFlags.NonPublic);
		var waits = false;
		RebootPathTests.CaptureLog(() => waits = EngineLoop.RunUntil(() => {
			var asked = Object.FindObjectsOfType<CommonDialogController>().FirstOrDefault(d => d.gameObject.activeInHierarchy);
			if (asked != null && !DialogManager.Instance.IsHiding) { asked.gameObject.SendMessage("TriggerButton1", null); }
			return scene.sm.StateId == IngameSceneController.EnState.WaitInput2 && !(bool)walks.GetValue(input);
		}, 900));
		return waits;
	}

	/// <summary>A tap on the map's cell: pressed for two frames, then released. The scene reads the touch on its fixed steps, and one frame
	/// in six has none, so a touch of one frame may go unseen.</summary>
	static void Tap(IngameSceneController scene, Vector2I cell)
	{
		Input.mousePosition = scene.worldCamera.camera.WorldToScreenPoint(scene.stage.tileMap.grid.GetGridCenterWorldPos(cell));
		Input.SetKey(KeyCode.Mouse0, true);
		EngineLoop.Step();
		EngineLoop.Step();
		Input.SetKey(KeyCode.Mouse0, false);
		RebootPathTests.CaptureLog(() => EngineLoop.RunUntil(() => false, 3));
	}

	/// <summary>The shortest way the unit can step from where it stands to a goal cell: its cells, the goal last.</summary>
	static List<Vector2I> Way(IngameSceneController scene, IngameUnitPieceController unit, System.Func<Vector2I, bool> goal)
	{
		var from = new Dictionary<Vector2I, Vector2I> { { unit.GridPos, unit.GridPos } };
		var open = new Queue<Vector2I>(from.Keys);
		while (open.Peek() == unit.GridPos || !goal(open.Peek())) {
			var cell = open.Dequeue();
			foreach (var dir in IngameDir8.idToXY_Dict.Skip(1).Where(d => scene.stage.CanForward(unit, cell, d) && !from.ContainsKey(cell + d))) {
				from[cell + dir] = cell;
				open.Enqueue(cell + dir);
			}
		}
		var way = new List<Vector2I>();
		for (var cell = open.Peek(); cell != unit.GridPos; cell = from[cell]) { way.Insert(0, cell); }
		return way;
	}

	[Fact]
	public void WalkingIntoARoomWithAnEnemySpawnsItAndGivesTheInputBack()
	{
		using (var server = QuestServerTests.BootPastTutorial()) {
			QuestIngameConcepts.StartOperationResult res;
			var scene = IngameFloorStartTests.StartQuest(out res);
			GameServerTitleTests.StandIn<CommonDialogController>("Prefabs/Dialog/CommonDialog", typeof(ShadowTextController), typeof(TextMeshController));
			// The stand-in's enemies are bosses: entering their room zooms on each (the scene's fixed camera target) before it spawns.
			var rooms = scene.stage.rooms.Where(r => r.enemyIds.Count > 0 && r.isClosable && !r.isBossRoom).ToList();
			var unit = scene.unitManager.ownUnit;

			// The party walks to the nearest such room as a player does: it taps a cell of the way a few steps ahead, near enough for the
			// game's own search, and taps on once the party has stopped and waits for input.
			for (var taps = 0; taps < 30 && rooms.All(r => r.state == IngameRoom.StateReady); taps++) {
				Assert.True(WaitForInput(scene));
				var way = Way(scene, unit, c => rooms.Any(r => r.insideGridRect.Contains(c)));
				Tap(scene, way[System.Math.Min(5, way.Count - 1)]);
			}
			var room = rooms.Single(r => r.state != IngameRoom.StateReady);
			Assert.Equal(IngameRoom.StateBattle, room.state);
			Assert.True(WaitForInput(scene));
			Assert.All(room.enemyIds, id => Assert.Equal(IngameUnitSpawnState.Spawned, scene.unitManager.GetUnit(id).SpawnState));
		}
	}

	/// <summary>The fail dialog as its prefab holds it: its buttons, the texts and its two count boxes.</summary>
	static GameObject FailDialog()
	{
		var prefab = GameServerTitleTests.StandIn<IngameFailDialogController>("Prefabs/Dialog/IngameFailDialog", typeof(UITouchController), typeof(UIButtonGrayout));
		foreach (var box in new[] { typeof(UIItemCountBox), typeof(UIRescueCountBox) }) {
			var inner = prefab.transform.Find("ui" + box.Name.Substring(2) + "Prefab").GetComponent<PrefabInPrefab>();
			typeof(PrefabInPrefab).GetField("prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(inner, Resources.AddPrefab("(stand-in)/" + box.Name, box));
		}
		return prefab;
	}

	/// <summary>A quest started up to the party's input, with the fail dialog stood in for; after the action, the HUD's retire runs until it
	/// ends the floor in the fail dialog.</summary>
	static IngameFailDialogController Retire(out IngameSceneController started, System.Action action)
	{
		QuestIngameConcepts.StartOperationResult res;
		var scene = started = IngameFloorStartTests.StartQuest(out res);
		Assert.True(WaitForInput(scene));
		FailDialog();
		action();
		RebootPathTests.CaptureLog(() => {
			((System.Action)typeof(IngameHudController).GetField("whenRetire", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene.hud))();
			Assert.True(EngineLoop.RunUntil(() => Object.FindObjectsOfType<IngameFailDialogController>().Length > 0, 600));
		});
		return QuestServerTests.OpenDialog<IngameFailDialogController>();
	}

	[Fact]
	public void TheFailDialogsRescueWithCallsLeftAsksTheServerAndWaitsForTheRescue()
	{
		using (var server = QuestServerTests.BootPastTutorial()) {
			// The sector allows the rescue and calls are left: the retire's fail dialog offers it, and its tap calls for one.
			IngameSceneController scene;
			var button = Retire(out scene, () => { }).transform.Find("rescueBtnObj");
			var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
			Assert.True(button.gameObject.activeSelf);
			RebootPathTests.CaptureLog(() => {
				button.GetComponent<tk2dUIItem>().SimulateClick();
				Assert.True(EngineLoop.RunUntil(() => progress.State == IngameProgressStates.WaitRescue, 600));
			});
			Assert.Contains(server.Answered, a => a.StartsWith("quest/rescue"));
		}
	}

	[Fact]
	public void TheFailDialogsContinueAnsweredYesTakesTheGemsAndGoesOnWithTheParty()
	{
		using (var server = QuestServerTests.BootPastTutorial()) {
			// The period's calls for rescue are used up, so the retire's fail dialog offers the continue in the rescue's place.
			IngameSceneController scene;
			var button = Retire(out scene, () => SingletonMonoBehaviour<UserManager>.Instance.User.achievements[PlayerAchievementTimeModel.AchievementRescue] = new PlayerAchievementTimeModel {
				achievementAt = SingletonMonoBehaviour<DateTimeManager>.Instance.BorderTime, achievementCount = SingletonMonoBehaviour<SettingManager>.Instance.Settings.quest_RescueLimit }
			).transform.Find("continueBtnObj");
			var user = SingletonMonoBehaviour<UserManager>.Instance.User;
			var gem = user.gem;
			var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
			Assert.True(button.gameObject.activeSelf);

			// Continue, then Yes at its confirm: the continue is bought and the party plays on.
			QuestServerTests.AnswerYes(() => button.GetComponent<tk2dUIItem>().SimulateClick(), () => scene.sm.StateId == IngameSceneController.EnState.WaitInput2);
			Assert.Contains(server.Answered, a => a.StartsWith("quest/continue"));
			Assert.Equal(gem - SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_ContinueGem, user.gem);
			Assert.Equal(1, progress.continuedCnt);
			Assert.All(scene.unitManager.ownUnit.GroupMembers, unit => Assert.False(unit.IsDead));
			Assert.Empty(Object.FindObjectsOfType<IngameFailDialogController>());
		}
	}

	[Fact]
	public void TheHudsUnitChangeHandsTheLeadToTheNextAliveMemberPastTheDead()
	{
		using (var server = QuestServerTests.BootPastTutorial()) {
			// Deck 1 filled with two more of the player's units: with the supporter, a party of five.
			var deck = SingletonMonoBehaviour<UserManager>.Instance.User.GetDeck(1);
			deck.SetUid(2, 4);
			deck.SetUid(3, 5);
			QuestIngameConcepts.StartOperationResult res;
			var scene = IngameFloorStartTests.StartQuest(out res);
			Assert.True(WaitForInput(scene));
			var group = scene.unitManager.ownUnitGroup;
			Assert.Equal(5, group.firstForm.Count);

			// All but the leader and the fourth member fallen; the HUD's unit change button names no member, so the game picks the next alive one.
			foreach (var i in new[] { 1, 2, 4 }) { group.firstForm[i].Hp = 0; }
			scene.hud.gameObject.SendMessage("OnTapUnitChangeBtn", null);
			RebootPathTests.CaptureLog(() => EngineLoop.RunUntil(() => false, 60));
			Assert.Empty(scene.hud.requests);
			Assert.Same(group.firstForm[3], group.Leader);
			Assert.Same(group.firstForm[3], scene.unitManager.ownUnit);
		}
	}
}

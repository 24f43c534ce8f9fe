using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The in-game scene's floor start (IngameSceneController.Routine_LoadFloorStart) on a quest started through the game's own
/// calls: the scene's prefab is stood in for by a GameObject holding the game's IngameSceneController and the objects its fields name.</summary>
public class IngameFloorStartTests
{
	static GameRuleManager Rules { get { return SingletonMonoBehaviour<GameRuleManager>.Instance; } }

	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>The component a GameObject or PrefabInPrefab field named "xObj" or "xPrefab" holds: the type of the field "x" it is read into.</summary>
	static Type Held(Type owner, string name)
	{
		var baseName = name.EndsWith("Obj") ? name.Substring(0, name.Length - 3) : name.EndsWith("Prefab") ? name.Substring(0, name.Length - 6) : null;
		var field = baseName == null ? null : owner.GetField(baseName, Fields);
		return field != null && typeof(Component).IsAssignableFrom(field.FieldType) ? field.FieldType : null;
	}

	/// <summary>What a component reads from its own object, beside a renderer and a collider.</summary>
	static readonly Dictionary<Type, Type> Beside = new Dictionary<Type, Type> {
		{ typeof(UnitIconController), typeof(UITouchController) },
		{ typeof(tk2dSprite), typeof(IngameColorAnimController) },
		{ typeof(IngameFloorNoticeController), typeof(Animation) },
	};

	/// <summary>Gives each serialized field of the component that holds no object one of its own, down to the given depth.</summary>
	static void Fill(Component component, int depth)
	{
		Type beside;
		if (Beside.TryGetValue(component.GetType(), out beside) && component.gameObject.GetComponent(beside) == null) { component.gameObject.AddComponent(beside); }
		if (depth < 0) { return; }
		for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType) {
			foreach (var field in type.GetFields(Fields | BindingFlags.DeclaredOnly)) {
				if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) { continue; }
				var value = field.GetValue(component);
				if (value as UnityEngine.Object != null || (value is Array && ((Array)value).Length > 0)) { continue; }
				var held = Held(type, field.Name);
				if (field.FieldType.IsArray) {
					var items = Array.CreateInstance(field.FieldType.GetElementType(), field.FieldType.GetElementType() == typeof(int) ? 0 : 8);
					for (var i = 0; i < items.Length; i++) { items.SetValue(Make(field.FieldType.GetElementType(), field.Name + i, held, component, depth), i); }
					field.SetValue(component, items);
				} else {
					var made = Make(field.FieldType, field.Name, held, component, depth);
					if (made != null) { field.SetValue(component, made); }
				}
			}
		}
	}

	static readonly Dictionary<Type, GameObject> Inner = new Dictionary<Type, GameObject>();

	/// <summary>An object of the field's type, a child of the component; null for a type that is no object.</summary>
	static object Make(Type type, string name, Type held, Component parent, int depth)
	{
		if (type == typeof(PrefabInPrefab)) {
			GameObject inner = null;
			if (held != null && !Inner.TryGetValue(held, out inner)) {
				Inner[held] = inner = Resources.AddPrefab("(stand-in)/" + held.Name, typeof(MeshRenderer), typeof(BoxCollider), held);
				Fill(inner.GetComponent(held), 3);
			}
			var obj = Child(parent, name).AddComponent<PrefabInPrefab>();
			typeof(PrefabInPrefab).GetField("prefab", Fields).SetValue(obj, inner);
			return obj;
		}
		if (type == typeof(GameObject)) {
			var obj = Child(parent, name);
			if (held != null) { Fill(obj.AddComponent(held), depth - 1); }
			return obj;
		}
		if (type == typeof(Transform)) { return Child(parent, name).transform; }
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { return null; }
		var child = Child(parent, name).AddComponent(type);
		if (child is MonoBehaviour) { Fill(child, depth - 1); }
		// A sprite of a prefab shows one of its own.
		var sprite = child as tk2dBaseSprite;
		if (sprite != null) { sprite.SetSprite(null, name); }
		var animation = child as Animation;
		if (animation != null) { foreach (var clip in Clips) { animation.AddClip(new AnimationClip(), clip); } }
		return child;
	}

	static GameObject Child(Component parent, string name)
	{
		var obj = new GameObject(name);
		obj.transform.SetParent(parent.transform, false);
		obj.AddComponent<MeshRenderer>();
		obj.AddComponent<BoxCollider>();
		return obj;
	}

	/// <summary>The animation clips the scene plays by name.</summary>
	static readonly string[] Clips = { "dress_icon", "dress_icon_sprite_flash" };

	/// <summary>The prefabs the scene loads by path, with the component it reads from each.</summary>
	static readonly Dictionary<string, Type> Assets = new Dictionary<string, Type> {
		{ "Prefabs/Scene/Ingame/combo", typeof(IngameUI_ComboCountController) },
		{ "Prefabs/Scene/Ingame/unit_body", typeof(IngameUnitViewController) },
		{ "Prefabs/Scene/Ingame/IngamePieceView", typeof(IngamePieceViewController) },
		{ "Prefabs/Scene/Ingame/IngameTrapPieceView", typeof(IngameTrapPieceViewController) },
		{ "Prefabs/Scene/Ingame/attack_marker_icon", typeof(Transform) },
		{ "Prefabs/Scene/Ingame/ingame_elem_icon", typeof(IngameElemIconController) },
		{ "Effects/floor_notice_effect", typeof(IngameFloorNoticeController) },
		{ "Effects/magic_circle", typeof(Transform) },
		{ "Effects/effectGameStart", typeof(Transform) },
		{ "Effects/TreasureOpen", typeof(IngameTreasureOpenController) },
		{ "Effects/exit_main", typeof(IngameDestroyTimer) },
		{ "Effects/BossAppear", typeof(IngameDestroyTimer) },
		{ "SpriteCollections/" + ResourceHelper.GetUnitCharaPrefabName(9999), typeof(tk2dSpriteCollectionData) },
	};

	/// <summary>The in-game scene's prefab as the scene manager loads it.</summary>
	static void IngamePrefab()
	{
		Inner.Clear();
		var prefab = Resources.AddPrefab(ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Ingame)), typeof(IngameSceneController));
		Fill(prefab.GetComponent<IngameSceneController>(), 6);
		// The world camera is a 2D (orthographic) camera, looking down on the floor (its x and z); the scene reads it from worldCameraObj.
		foreach (var camera in prefab.GetComponentsInChildren<Camera>(true)) { camera.orthographic = true; }
		foreach (var world in prefab.GetComponentsInChildren<IngameWorldCameraController>(true)) { world.camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f); }
		foreach (var asset in Assets) {
			var obj = asset.Value == typeof(Transform) ? Resources.AddPrefab(asset.Key) : Resources.AddPrefab(asset.Key, asset.Value);
			Fill(obj.GetComponent(asset.Value), 3);
		}
		// The stand-in body's frames: the first of each motion in each direction.
		Resources.Load<GameObject>("SpriteCollections/" + ResourceHelper.GetUnitCharaPrefabName(9999)).GetComponent<tk2dSpriteCollectionData>().spriteDefinitions =
			(from motion in new[] { 2, 3, 5 } from dir in Enumerable.Range(1, 8)
				select new tk2dSpriteDefinition { name = IngameUnitMotionMap.GetMotionFrameName(ResourceHelper.GetUnitStringId(9999), motion, dir, 1) }).ToArray();
	}

	static object Call(object target, string method)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
	}

	/// <summary>Runs frames until the scene's floor of the index has been loaded.</summary>
	internal static void RunFloorStart(IngameSceneController scene, int floorIndex)
	{
		var loaded = typeof(IngameSceneController).GetField("isEndFloorLoad", BindingFlags.Instance | BindingFlags.NonPublic);
		RebootPathTests.CaptureLog(() => Assert.True(EngineLoop.RunUntil(() => scene.rule.floorIndex == floorIndex && (bool)loaded.GetValue(scene), 300)));
	}

	/// <summary>The story quest started with deck 1 (the start screen's flow), the in-game scene shown on the stand-in prefab; its first floor loaded.</summary>
	internal static IngameSceneController StartQuest(out QuestIngameConcepts.StartOperationResult res)
	{
		QuestServerTests.MenuScene();
		IngamePrefab();
		res = QuestServerTests.StartStory(3001);
		var scene = IngameSceneController.Instance;
		Assert.NotNull(scene);
		RunFloorStart(scene, 0);
		return scene;
	}

	/// <summary>The floor start ran to its end (the units' cameras set: the leader's body effect's and the scene's UI camera) and left a fresh
	/// floor as it found it: the map's limited item not got, the quest's floor not moved.</summary>
	static void AssertFreshFloor(IngameSceneController scene, int floorIndex, int currentFloor)
	{
		var progress = Rules.StagePrepare.progress;
		Assert.Same(scene.worldCamera.camera, scene.unitManager.unitCamera);
		Assert.Same(scene.uiCamera, scene.unitManager.canvasCamera);
		Assert.NotEqual(0, IngameState.FloorArguments.endRoom.uref.roomId);
		Assert.False(progress.PlayerQuestLog.MapLimitedItemGotRecord.IsCleard(floorIndex));
		Assert.Equal(currentFloor, progress.PlayerQuestState.currentFloor);
	}

	[Fact]
	public void AQuestsFirstAndSecondFloorsStartWithoutTakingTheirBoxOrFloor()
	{
		using (var server = QuestServerTests.BootPastTutorial()) {
			QuestIngameConcepts.StartOperationResult res;
			var scene = StartQuest(out res);
			var currentFloor = res.playerQuestState.currentFloor;

			// The first floor: the sector's first, so the leader's master is read for the map objects.
			var leader = server.Player["units"].AsArray().Single(u => (long)u["id"] == (long)server.Player["decks"][0]["unit0"]);
			Assert.Equal((int)leader["unitId"], scene.rule.ownLeaderParam.attribute);
			Assert.NotEmpty(scene.stage.rooms);
			AssertFreshFloor(scene, 0, currentFloor);
			// A unit's skill focuses the camera on it at the zoom it asks for.
			scene.FocusPieceIfFar(scene.unitManager.ownUnit, 2f);
			Assert.Equal(2f, scene.worldCamera.targetZoomFactor);

			// The next floor, as the stairs lead to it.
			scene.ToWaitRoutine((System.Collections.IEnumerator)Call(scene, "Routine_NextFloor"));
			RunFloorStart(scene, 1);
			AssertFreshFloor(scene, 1, currentFloor);
		}
	}

	[Fact]
	public void ATargetHpMaxPoisonIsReckonedFromTheCurrentHpAtTheTurnEnd()
	{
		using (var server = QuestServerTests.BootPastTutorial()) {
			QuestIngameConcepts.StartOperationResult res;
			var scene = StartQuest(out res);
			var leader = scene.unitManager.ownUnit;
			// A poison put on with relation 7 (the HP maximum): its gain as reckoned then, 10 % of the current HP wanted at the turn end.
			var poison = new IngameUnitFunc.Dress { dressType = UnitFuncConst.FuncSubType.DressPoison, gainRelationType = UnitFuncConst.GainRelationType.TargetHpMax,
				srcGainValue = 10, gainValue = leader.HpMax / 10, durationType = UnitFuncConst.DressDurationType.AnyActCnt, durationValue = 3, restTime = 3 };
			leader.Dresser.AddDress(poison);
			leader.Hp = leader.HpMax / 2;

			// The turn end reckons the dresses, then plays them; the dress icons show from their prefab's sprite collection.
			foreach (var icon in UnityEngine.Object.FindObjectsOfType<IngameDressIconController>()) {
				var sprite = (tk2dBaseSprite)typeof(IngameDressIconController).GetField("iconSprite", Fields).GetValue(icon);
				sprite.Collection = sprite.gameObject.AddComponent<tk2dSpriteCollectionData>();
			}
			scene.sm.SwitchStateWithUpdate(IngameSceneController.EnState.TurnEnd);

			Assert.Equal(leader.HpMax / 2 * 10 / 100, leader.NextPoisonDamage);
			Assert.NotEqual(poison.gainValue, leader.NextPoisonDamage);
		}
	}
}

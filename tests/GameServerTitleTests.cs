using System;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The start as the host runs it, against the game server stand-in: GAME START, then the title's first run.</summary>
public class GameServerTitleTests
{
	/// <summary>Boots to the debug start menu with the stand-in running at the ini file's address.</summary>
	internal static GameServer.Server BootWithServer()
	{
		BootTests.BootToDebugStart();
		var server = new GameServer.Server(Constants.IniFileUrl);
		server.Start();
		return server;
	}

	/// <summary>Runs the game's stream to its end; the error it ends with, if any.</summary>
	internal static Exception Run<T>(IObservable<T> stream, Action<T> onNext = null)
	{
		bool done = false;
		Exception error = null;
		stream.Subscribe(r => onNext?.Invoke(r), ex => { error = ex; done = true; }, () => done = true);
		Assert.True(EngineLoop.RunUntil(() => done, 1200));
		return error;
	}

	/// <summary>Boots with the stand-in, loads the title's data and the player as the title does.</summary>
	internal static GameServer.Server BootToHome()
	{
		var server = BootWithServer();
		Assert.Null(Run(SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForTitleIfNeed()));
		Assert.Null(Run(SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForHome()));
		return server;
	}

	/// <summary>Stands in for a prefab as the host does for the first scene: a GameObject holding the game's own
	/// controller, and for each object its fields name a child holding the given parts (or the field's component).</summary>
	internal static GameObject StandIn<T>(string path, params Type[] parts) where T : Component
	{
		var prefab = Resources.AddPrefab(path, typeof(T));
		Fill(prefab.GetComponent<T>(), prefab, parts);
		return prefab;
	}

	/// <summary>The controller's object fields, and those of the serialized classes nested in it, given the parts.</summary>
	static object Fill(object controller, GameObject prefab, Type[] parts)
	{
		foreach (var field in Fields(controller.GetType())) {
			if (field.FieldType == typeof(GameObject)) field.SetValue(controller, Part(prefab, field.Name, parts));
			else if (field.FieldType == typeof(Transform)) field.SetValue(controller, Part(prefab, field.Name, parts).transform);
			else if (field.FieldType == typeof(GameObject[])) field.SetValue(controller, Enumerable.Range(0, 8).Select(i => Part(prefab, field.Name + i, parts)).ToArray());
			else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract) field.SetValue(controller, Part(prefab, field.Name, field.FieldType).GetComponent(field.FieldType));
			else if (field.FieldType.IsNested && field.FieldType.IsDefined(typeof(SerializableAttribute), false)) field.SetValue(controller, Fill(Activator.CreateInstance(field.FieldType, true), prefab, parts));
		}
		return controller;
	}

	static System.Collections.Generic.IEnumerable<FieldInfo> Fields(Type type)
	{
		for (; type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return field;
	}

	/// <summary>A child holding the parts; each part's own component fields name the part's components beside it.</summary>
	static GameObject Part(GameObject prefab, string name, params Type[] parts)
	{
		var part = new GameObject(name);
		part.transform.SetParent(prefab.transform, false);
		foreach (var type in parts) part.AddComponent(type);
		foreach (var component in part.GetComponents<Component>())
			foreach (var field in Fields(component.GetType()).Where(f => typeof(Component).IsAssignableFrom(f.FieldType) && f.IsDefined(typeof(SerializeField))))
				field.SetValue(component, part.GetComponent(field.FieldType));
		return part;
	}

	/// <summary>Opens the name dialog through the game's call (its prefab stood in for) and types the name; presses
	/// submit when the dialog lets it. Whether it did.</summary>
	internal static bool EnterName(Action open, string name)
	{
		StandIn<NameChangeDialogController>("Prefabs/Dialog/NameChangeDialog", typeof(tk2dUITextInput), typeof(BoxCollider));
		open();
		var dialog = UnityEngine.Object.FindObjectOfType<NameChangeDialogController>();
		dialog.transform.Find("codeInputObj").GetComponent<tk2dUITextInput>().Text = name;
		var enabled = dialog.transform.Find("submitButtonObj").GetComponent<Collider>().enabled;
		if (enabled) dialog.gameObject.SendMessage("TriggerSubmit", null);
		return enabled;
	}

	[Fact]
	public void GameStartLoadsTheTitleDataAndTheFirstRunRegistersThePlayer()
	{
		using (var server = BootWithServer()) {
			var titlePrefab = ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Title));
			var log = RebootPathTests.CaptureLog(() => {
				GUIRecorder.Press("GAME START");
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Count == 3, 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Equal(new[] { "/ini", "login 0", "master 0" }, server.Answered);
			Assert.Contains(titlePrefab, log);
			// The ini names the product and the debug servers: the debug menu's host key picks its own, kept over reboots.
			Assert.Equal("stable", SingletonMonoBehaviour<WWWManager>.Instance.Host.hostType);
			Assert.Equal(server.Root, SingletonMonoBehaviour<WWWManager>.Instance.Host.url);
			Assert.Equal("stable", DebugManager.RebootHostKey);
			Assert.False(SingletonMonoBehaviour<DebugManager>.Instance.IsRender);
			Assert.Equal((int)server.Player["id"], WWWHelper.GetUid());
			Assert.Equal((string)server.Player["name"], SingletonMonoBehaviour<UserManager>.Instance.UserName);
			var unitMaster = server.Data("master/units").AsArray().First();
			Assert.Equal((string)unitMaster["name"], SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters[(int)unitMaster["id"]].name);
			var text = server.Data("master/texts").AsArray().First();
			Assert.Equal((string)text["text"], TextHelper.Get((int)text["id"]));

			// The title's first run: the player, a name; an invite code that nobody has.
			Assert.Null(Run(SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForHome()));
			var user = SingletonMonoBehaviour<UserManager>.Instance.User;
			Assert.Equal((int)server.Player["coin"], user.coin);
			Assert.True(user.tutorialId <= 1);
			// The name dialog keeps the name as typed, a space too.
			Assert.True(EnterName(() => DialogHelper.ShowNameSet(string.Empty, null, null), "Mei Lin"));
			Assert.True(EngineLoop.RunUntil(() => SingletonMonoBehaviour<UserManager>.Instance.UserName == "Mei Lin", 1200));
			// The error path ends at the error dialog, a prefab this build lacks.
			log = RebootPathTests.CaptureLog(() => {
				WWWHelper.CommonRequestWithRetryAndCancelStream<InviteCodeOperation, WWWModel>(ope => ope.Setup("NOBODY", Types.RetryDialogType.YesNoOrAny))
					.Subscribe(_ => Assert.Fail("accepted"));
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Count == 6, 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
			Assert.Null(server.Player["invitedBy"]);
			Assert.Equal(new[] { "player 0", "playerName 0", "invite_code 10001" }, server.Answered.Skip(3));
		}
	}
}

using System;
using UnityEngine;
using UniRx;

/// <summary>
/// The game's rules across scenes: boots the managers, holds the state handed from screen to
/// screen (quest choice, stage to play, its result, the running tutorial step), loads the data the
/// title and home need, and reboots on fatal errors.
/// </summary>
public class GameRuleManager : SingletonMonoBehaviour<GameRuleManager>,
	OwnerInstanceOf<ConfigModel>, OwnerInstanceOf<EffectManager>, OwnerInstanceOf<IngameProgressManager>, OwnerInstanceOf<GachaResultManager>
{
	/// <summary>Frame rate set at boot.</summary>
	const int TargetFrameRate = 60;

	public QuestSelectSceneModel QuestSelect { get; private set; }
	public StagePrepareModel StagePrepare { get; private set; }
	public StageResultModel StageResult { get; set; }

	/// <summary>The tutorial step in progress, or null.</summary>
	public Tutorial.TutorialStepBase tutorialStep;

	/// <summary>Friend lists of the last friend request; null until the friend screen loads.</summary>
	public FriendSceneManager friendManager;

	public ItemBoxManager itemBoxManager;

	/// <summary>The player id given at login.</summary>
	public int Uid { get; private set; }

	/// <summary>Free bytes the drive must have before bundles are downloaded (100 MB).</summary>
	public long storagePaddingSize = 104857600L;

	public bool IsNeedEmblemNotice { get; set; }
	public bool IsNeedPlayerDataReload { get; set; }
	public TextDialogDataModel ActmissionDialog { get; set; }

	ConfigModel config;
	EffectManager effectManager;
	IngameProgressManager ingameProgressManager;
	GachaResultManager gachaResultManager;

	bool isTitleDataLoaded;

	readonly Subject<Unit> suspendOrQuit = new Subject<Unit>();
	/// <summary>Fires when the application is suspended or quits.</summary>
	public IObservable<Unit> SuspendOrQuitStream { get { return suspendOrQuit; } }

	protected override void Awake()
	{
		base.Awake();

		QuestSelect = new QuestSelectSceneModel();
		StagePrepare = new StagePrepareModel();
		StageResult = new StageResultModel();
		itemBoxManager = new ItemBoxManager();
		config = new ConfigModel();
		config.Reset();
		effectManager = new EffectManager();
		ingameProgressManager = new IngameProgressManager();
		gachaResultManager = new GachaResultManager();
	}

	/// <summary>
	/// Called by Bootstrap.Start of the init scene: loads the local data, starts the managers and
	/// shows the bootstrap's initial scene.
	/// </summary>
	public void Boot(Bootstrap bootstrap)
	{
		Application.targetFrameRate = TargetFrameRate;

		TryAction(() =>
		{
			// Save data first: sound volumes and the progress manager read it.
			SingletonMonoBehaviour<SaveManager>.Instance.LoadAll();
		});
		TryAction(() =>
		{
			// Build info, hosts and effect masters shipped with the app.
			SingletonMonoBehaviour<ResourceManager>.Instance.LoadMasterAll();
		});
		SingletonMonoBehaviour<SoundManager>.Instance.OnBoot();
		SingletonMonoBehaviour<AssetBundleManager>.Instance.OnBoot();

		SingletonMonoBehaviour<SceneManager>.Instance.StartScene(bootstrap.InitialScene);
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			suspendOrQuit.OnNext(Unit.Default);
		}
	}

	void OnApplicationQuit()
	{
		suspendOrQuit.OnNext(Unit.Default);
	}

	public void GetInstance(out ConfigModel t) { t = config; }
	public void GetInstance(out EffectManager t) { t = effectManager; }
	public void GetInstance(out IngameProgressManager t) { t = ingameProgressManager; }
	public void GetInstance(out GachaResultManager t) { t = gachaResultManager; }

	/// <summary>
	/// Runs the action; an exception goes to CatchForReboot instead of the caller.
	/// </summary>
	public void TryAction(Action action)
	{
		try
		{
			action();
		}
		catch (Exception ex)
		{
			CatchForReboot(ex);
		}
	}

	/// <summary>
	/// Error end of a stream: a cancel is the player's choice and ends quietly, anything else shows
	/// the reboot dialog.
	/// </summary>
	public void CatchForReboot(Exception ex)
	{
		if (ex is Exceptions.CancelException)
		{
			return;
		}
		Debug.LogException(ex);
		SingletonMonoBehaviour<DialogManager>.Instance.ShowRebootDialog(ex);
	}

	/// <summary>
	/// Back to the start: pending saves are written and the reboot scene loads, which loads the
	/// init scene again. The debug host choice survives through DebugManager.RebootHostKey.
	/// </summary>
	public void Reboot()
	{
		suspendOrQuit.OnNext(Unit.Default);
		SingletonMonoBehaviour<SaveManager>.Instance.SaveIfDirty();
		Application.LoadLevel(Defs.UnitySceneName.Reboot);
	}

	public void ExitTutorialStep()
	{
		if (tutorialStep != null)
		{
			tutorialStep.Exit();
			tutorialStep = null;
		}
	}

	/// <summary>
	/// Fetches the player data and makes it the current user.
	/// </summary>
	public IObservable<UserLoadModel> RequestUserData()
	{
		return WWWHelper.RequestUserData().Do(model =>
		{
			SingletonMonoBehaviour<UserManager>.Instance.SetUserData(model);
		});
	}

	/// <summary>
	/// Called by SaveManager after each load of the general save data.
	/// </summary>
	public void OnLoadGeneralSaveData(SaveDataModel saveData)
	{
		ingameProgressManager.Load(saveData.ingameProgresses);
	}

	/// <summary>
	/// Removes the local general save data; loading again writes the defaults. The uuid (the login
	/// id) is kept: after a transfer the server has tied the transferred account to it.
	/// </summary>
	public void ClearSaveData()
	{
		var saveManager = SingletonMonoBehaviour<SaveManager>.Instance;
		var uuid = saveManager.GetUuid();
		saveManager.RemoveSaveData();
		saveManager.Load();
		saveManager.SaveData.uuid = uuid;
		saveManager.Save();
	}

	public void GotoHomeWithReloadPlayer()
	{
		IsNeedPlayerDataReload = true;
		SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Menu);
	}

	/// <summary>
	/// Starts the in-game scene for StagePrepare.
	/// </summary>
	public void GotoIngame()
	{
		SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Ingame);
	}

	/// <summary>
	/// Loads what home needs: the player data.
	/// </summary>
	public IObservable<Unit> LoadDataForHome()
	{
		return RequestUserData().AsUnitObservable();
	}

	/// <summary>
	/// Once per boot: the ini file (settings and host), the login, then the master data. Later calls
	/// complete at once.
	/// </summary>
	public IObservable<Unit> LoadDataForTitleIfNeed()
	{
		if (isTitleDataLoaded)
		{
			return Observable.Return(Unit.Default);
		}
		return WWWHelper.RequestIniFile()
			.Do(ini =>
			{
				var setting = SingletonMonoBehaviour<SettingManager>.Instance;
				setting.appDlUrl = ini.appDlUrl;
				setting.appReviewUrl = ini.appReviewUrl;
				setting.supportMailAddress = ini.supportMailAddress;
				setting.supportMailSubject = ini.supportMailSubject;
				setting.supportMailBody = ini.supportMailBody;
				setting.isEnableApiCacheAvoidQuery = ini.isEnableApiCacheAvoidQuery;
				setting.closeTitle = ini.closeTitle;
				setting.closeBody = ini.closeBody;
				setting.closeFlag = ini.closeFlag;
				SingletonMonoBehaviour<WWWManager>.Instance.Host = ini.GetHostModel(AppSetting.ClientVersion);
			})
			.SelectMany(_ => WWWHelper.RequestLogin(SingletonMonoBehaviour<SaveManager>.Instance.GetUuid()))
			.Do(login =>
			{
				Uid = login.player.id;
				var userManager = SingletonMonoBehaviour<UserManager>.Instance;
				userManager.UserName = login.player.name;
				userManager.InviteCode = login.player.inviteCode;
				userManager.DisplayId = login.player.displayId;
				SingletonMonoBehaviour<SettingManager>.Instance.abVersion = login.abVersion;
			})
			.SelectMany(_ => WWWHelper.RequestMasterAll())
			.Do(masters =>
			{
				SingletonMonoBehaviour<SettingManager>.Instance.Import(masters);
				SingletonMonoBehaviour<WWWManager>.Instance.OnLoadSetting();
				SingletonMonoBehaviour<MasterManager>.Instance.Import(masters);
				SingletonMonoBehaviour<UnitManager>.Instance.Import(masters);
				isTitleDataLoaded = true;
			})
			.AsUnitObservable();
	}

	/// <summary>
	/// GAME START of the debug start menu: the chosen host is kept over reboots.
	/// </summary>
	public void OnDebugStart()
	{
		DebugManager.RebootHostKey = SingletonMonoBehaviour<DebugManager>.Instance.HostKey;
	}
}

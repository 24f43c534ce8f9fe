using System;

/// <summary>
/// Fresh save data, for a first start or after the save data was cleared.
/// </summary>
public static class SaveHelper
{
	/// <summary>
	/// New general save data of the current version, with a new uuid (the player's login id), full
	/// volumes and empty progress, story and banner lists.
	/// </summary>
	public static SaveDataModel SaveDataDefault
	{
		get
		{
			var sd = new SaveDataModel();
			sd.version = Constants.SAVEDATA_VERSION;
			sd.uuid = Guid.NewGuid().ToString();
			sd.userConfig = new UserConfigModel();
			sd.userConfig.bgmVolumePercent = 100;
			sd.userConfig.seVolumePercent = 100;
			sd.ingameProgresses = new IngameProgressModel[0];
			sd.theaterStories = new PlayerTheaterStoryBaseModel[0];
			sd.homeEventBannerViewTime = new EventBannerSaveModel[0];
			return sd;
		}
	}

	/// <summary>New system save data: nothing done yet.</summary>
	public static SystemSaveDataModel SystemSaveDataDefault
	{
		get { return new SystemSaveDataModel(); }
	}
}

/// <summary>
/// Layers the local save data as a chain of classes, SaveDataBase1Model, then SaveDataBase2Model,
/// then SaveDataModel, each adding fields to the one before, beside a separate record of three
/// system flags. The two static factories build a full SaveDataModel from a base layer by taking
/// SaveHelper's default model and copying over only the fields that layer declares.
/// </summary>
public class SystemSaveDataModel
{
    public bool isEeafInited;
    public bool hasPayment;
    public bool isMapCreated;
}

public class SaveDataBase1Model
{
    public int version;

    public string uuid;
}

public class SaveDataBase2Model : SaveDataBase1Model
{
    public UserConfigModel userConfig;
    public int userLv;
    public string userDisplayId;
    public int agreementVer;
    public int homeInfoVer;
}

public class SaveDataModel : SaveDataBase2Model
{
    public int continueDeckIndex;

    public IngameProgressModel[] ingameProgresses;
    public PlayerTheaterStoryBaseModel[] theaterStories;

    public EventBannerSaveModel[] homeEventBannerViewTime;

    /// <summary>
    /// Only uuid is carried over, and every other field keeps its default value.
    /// </summary>
    public static SaveDataModel CreateSaveDataFromBase1(SaveDataBase1Model sdBase1)
    {
        SaveDataModel saveDataDefault = SaveHelper.SaveDataDefault;
        saveDataDefault.uuid = sdBase1.uuid;
        return saveDataDefault;
    }

    /// <summary>
    /// Fields that only SaveDataModel declares, such as continueDeckIndex and ingameProgresses,
    /// keep their default values.
    /// </summary>
    public static SaveDataModel CreateSaveDataFromBase2(SaveDataBase2Model sdBase2)
    {
        SaveDataModel saveDataDefault = SaveHelper.SaveDataDefault;
        saveDataDefault.uuid = sdBase2.uuid;
        saveDataDefault.userConfig = sdBase2.userConfig;
        saveDataDefault.userLv = sdBase2.userLv;
        saveDataDefault.userDisplayId = sdBase2.userDisplayId;
        saveDataDefault.agreementVer = sdBase2.agreementVer;
        saveDataDefault.homeInfoVer = sdBase2.homeInfoVer;
        return saveDataDefault;
    }
}

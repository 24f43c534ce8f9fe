/// <summary>
/// Save-data record holding one mini game high score.
/// </summary>
public class MiniGameSaveDataModel
{
    public int highscore;
}

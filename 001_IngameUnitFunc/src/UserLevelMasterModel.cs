/// <summary>
/// Holds the exp needed for each level. LevelMax is the length of that array, so one entry means
/// max level 1, and a null array gives 0.
/// </summary>
public class UserLevelMasterModel
{
    public int[] necessaryExp; // 必要経験値[Lv1, Lv2, ..., Lv_max]

    public UserLevelMasterModel() { }

    public int LevelMax
    {
        get
        {
            if (this.necessaryExp == null)
            {
                return 0;
            }
            return this.necessaryExp.Length;
        }
    }
}

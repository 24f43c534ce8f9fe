/// <summary>
/// Raw player data as loaded, which ToUserBaseModel turns into a UserBaseModel. Where the base
/// model holds keyed maps, this class holds flat arrays of base records. stats is a jagged array:
/// each row lists unit ids, and the row index plus 1 gives their UnitStats value. The active deck
/// is active_deck here but activeDeckId on the base model.
/// </summary>
public class UserLoadModel
{
    public int id;
    public int level;
    public long exp;
    public int stamina;
    public System.DateTime staminaUpdateAt;

    public PlayerUnitBaseModel[] units;
    public UnitDeckModel[] decks;
    public int active_deck;

    public int coin;
    public int gem;

    public UserItemModel[] items;
    public PlayerMissionBaseModel[] missions;
    public PlayerTheaterStoryBaseModel[] theaterStories;
    public int support;
    public int[][] stats;
    public PlayerMapModel[] maps;
    public int reviewed;
    public PlayerQuestSectorBaseModel[] sectors;
    public int tutorialId;
    public int tutorialIdWork;
    public int inviteCnt;

    public PlayerQuestStateBaseModel[] questStates;

    public int unitBox;

    public int emblemId;
    public byte isLockEmblem;

    public PlayerAchievementTimeBaseModel[] achievements;
    public PlayerTechquestBaseModel[] techquestStates;
    public PlayerQuestBlockBaseModel[] questBlocks;
    public PlayerEmblemBaseModel[] emblems;

    public bool hasPayment;

    public string offerWallUrl;

    public UserLoadModel() { }
    
}

/*
 * Quest state that adds the reached floor and the training wave to the base fields, plus a
 * classifier for the quest kind. A positive mapId marks a map quest, a positive techquestId marks
 * a tech quest, and anything else is a normal quest.
 */
using UnityEngine;
using Newtonsoft.Json;
using MapOperation;

public class PlayerQuestStateModel :
    PlayerQuestStateBaseModel
{
    /// <summary>
    /// The deepest absolute floor the quest has reached.
    /// </summary>
    public int currentFloor;

    /// <summary>
    /// The wave of a training quest being played, from 1.
    /// </summary>
    public int playingWaveNum = 1;

    public PlayerQuestStateModel()
    {
    }
    
    public PlayerQuestStateModel(PlayerQuestStateBaseModel baseModel) : base(baseModel)
    {
    }
    
    public PlayerQuestStateBaseModel ToBaseModel()
    {
        return new PlayerQuestStateBaseModel(this);
    }

    public bool IsNormalQuest { get { return (!IsMapQuest) && (!IsTechQuest); } }
    public bool IsMapQuest { get { return 1L <= this.mapId; } }
    public bool IsTechQuest { get { return 1 <= this.techquestId; } }

    public int QuestType
    {
        get
        {
            // Map wins over tech when both ids are set. For normal quests a missing sector means
            // Story; otherwise the sector's block's area supplies questType.
            if (IsMapQuest) return (int)QuestList.EnQuestType.Map;
            if (IsTechQuest) return (int)QuestList.EnQuestType.Tech;
            var sectorM = GameRuleManager.Instance.QuestSelect.GetSector(this.sectorId);
            if (sectorM == null) return (int)QuestList.EnQuestType.Story;
            var blockM = sectorM.GetBlock();
            var areaM = blockM.GetArea();
            return areaM.questType;
        }
    }

}

/*
 * A player's mission progress, with its state read through the mission's repeat rule so that a
 * finished period reads as None. SetState records when a reward state begins, and the repeat check
 * measures from that time.
 */
using System;
using UnityEngine;
using ElemTable = AttributeTable<Types.ElementType>;
using Types;

public class PlayerMissionModel :
    PlayerMissionBaseModel
{
    public enum EnState
    {
        None = 0,
        Reward = 1,
        Completed = 2,
    }

    public PlayerMissionModel()
    {
    }
    
    public PlayerMissionModel(PlayerMissionBaseModel baseModel) : base(baseModel)
    {
    }
    
    public PlayerMissionBaseModel ToBaseModel()
    {
        return new PlayerMissionBaseModel(this);
    }
    
    public MissionMasterModel Mission
    {
        get { return MissionMasterManager.Instance.GetOrNullWithAssert(this.missionId); }
    }
    
    public EnState GetStateByQuestState(PlayerQuestStateModel questState)
    {
        // With no quest running, the check uses the current time; otherwise it uses the quest's
        // start time, so the state stays fixed for the whole quest.
        if (questState == null) return GetStateByDate(DateTimeManager.Instance.NowJst);
        return GetStateByDate(questState.startTime);
    }
    
    public EnState GetStateByDate(DateTime dt)
    {
        // For example, a daily mission rewarded yesterday reads None today even though state still
        // holds Reward.
        if(Mission.IsOverRepeatBorder(dt, this.startAt))
        {
            return EnState.None;
        }
        
        return (EnState)this.state;
    }
    
    public void SetState(EnState _state, DateTime dt)
    {
        this.state = (int)_state;
        
        // Only Reward restarts the repeat window; Completed or None keep the old startAt.
        if (this.state == (int)EnState.Reward)
        {
            this.startAt = dt;
        }
    }
}

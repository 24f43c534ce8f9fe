/*
 * Mission master rows with helpers that read their mission type, build display text and test
 * whether a repeating mission's period has passed. Note formats the type's note template with
 * cond1, rendered according to the mission type. IsOverRepeatBorder is what PlayerMissionModel
 * uses to reset a mission's state.
 */
using System;
using UnityEngine;

public class MissionMasterModel :
    MissionMasterBaseModel
{
    public MissionMasterModel()
    {
    }
    
    public MissionMasterModel(MissionMasterBaseModel baseModel) : base(baseModel)
    {
    }
    
    public MissionTypeMasterModel MissionType
    {
        get
        {
            return MasterManager.Instance.MissionTypeMasters.
                GetOrNullWithAssert(missionTypeId);
        }
    }
    
    public string Notice
    {
        get
        {
            // questType 4 selects a separate notice text; every other value uses the default one.
            switch(this.questType)
            {
            case 4:
                return TextHelper.Get(16045);
            default:
                break;
            }
            
            return TextHelper.Get(16044);
        }
    }
    
    public string Note
    {
        get
        {
            var cond = String.Empty;
            
            // Number-based types print cond1 with no decimals and element types print the
            // element's name; any other type leaves cond empty.
            switch(MissionType.Id)
            {
            case MissionTypeMasterModel.EnId.PartyUnitCountMin:
            case MissionTypeMasterModel.EnId.Score:
                cond = this.cond1.ToString("F0");
                break;
            case MissionTypeMasterModel.EnId.PartyElemOnly:
            case MissionTypeMasterModel.EnId.PartyElemIgnore:
                cond = ElemExt.GetModel((Types.ElementType)this.cond1).Name;
                break;
            case MissionTypeMasterModel.EnId.Floor:
            case MissionTypeMasterModel.EnId.BanSAct:
            case MissionTypeMasterModel.EnId.StandActCountMin:
            case MissionTypeMasterModel.EnId.DestroyThemAll:
                cond = this.cond1.ToString("F0");
                break;
            }
             
            // String.Format fills the template's first placeholder with cond.
            return String.Format(this.MissionType.noteTmpl, cond);
        }
    }
    
    public bool IsOverRepeatBorder(DateTime dt, DateTime startAt)
    {
        // Type 1 compares border-floored days, so with repeatValue 1 it turns true once dt is a
        // border day after startAt. Type 2 compares elapsed hours, so 23.5 hours against a
        // repeatValue of 24 is false. Other types never expire.
        switch(this.repeatType)
        {
        case 1:
            var ds = DateTimeManager.Instance.FloorByBorderTime(dt) - DateTimeManager.Instance.FloorByBorderTime(startAt);
            return this.repeatValue <= ds.Days;
        case 2:
            var hs = dt - startAt;
            return this.repeatValue <= hs.TotalHours;
        default:
            break;
        }
        
        return false;
    }
}


public class MissionTypeMasterModel :
    MissionTypeMasterBaseModel
{
    public MissionTypeMasterModel()
    {
    }
    
    public MissionTypeMasterModel(MissionTypeMasterBaseModel baseModel) : base(baseModel)
    {
    }

    /// <summary>
    /// Casts the raw id, so an id missing from EnId still converts and simply matches no named
    /// case.
    /// </summary>
    public EnId Id
    {
        get { return (EnId)this.id; }
    }

    public enum EnId
    {
        PartyUnitCountMin = 101,
        PartyElemOnly = 103,
        PartyElemIgnore = 104,
        BanSAct = 402,
        StandActCountMin = 601,
        DestroyThemAll = 703,
        Score = 901,
        Floor = 902,
    }
}

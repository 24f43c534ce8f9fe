/*
 * Adds availability checks to the quest block master record, measured against DateTimeManager's
 * clock. An openWeek that yields no int array, or that lists 0, means the block has no weekly
 * schedule and only endAt limits it. Any other list opens the block only while the clock's
 * BorderWeekInt is among its values. isOpen and remainTexts apply the same rule, so they agree on
 * when a block is closed.
 */
using System;

public class QuestBlockMasterModel : QuestBlockMasterBaseModel
{
    public QuestBlockMasterModel()
    {
    }

    public QuestBlockMasterModel(QuestBlockMasterBaseModel baseModel) : base(baseModel)
    {
    }

    /// <summary>
    /// Null whenever the block is closed; otherwise the time left until endAt, or until the clock's
    /// NextBorderTime in the weekly case, split up by ToAutoDHMPartition.
    /// </summary>
    public string[] remainTexts
    {
        get
        {
            int[] intArrayOr = StringHelper.GetIntArrayOr(this.openWeek, null);
            if (intArrayOr == null || ArrayHelper.Contains<int>(intArrayOr, 0))
            {
                if (this.endAt == null)
                {
                    return null;
                }
                if (SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst >= this.endAt.Value)
                {
                    return null;
                }
                return DateTimeFormatHelper.ToAutoDHMPartition(this.endAt.Value - SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst);
            }
            else
            {
                int borderWeekInt = SingletonMonoBehaviour<DateTimeManager>.Instance.BorderWeekInt;
                if (!ArrayHelper.Contains<int>(intArrayOr, borderWeekInt))
                {
                    return null;
                }
                return DateTimeFormatHelper.ToAutoDHMPartition(SingletonMonoBehaviour<DateTimeManager>.Instance.NextBorderTime - SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst);
            }
        }
    }

    public bool isOpen
    {
        get
        {
            int[] intArrayOr = StringHelper.GetIntArrayOr(this.openWeek, null);
            if (intArrayOr == null || ArrayHelper.Contains<int>(intArrayOr, 0))
            {
                // A missing endAt never closes the block, and at exactly endAt the block already
                // counts as closed.
                return this.endAt == null || SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst < this.endAt.Value;
            }
            int borderWeekInt = SingletonMonoBehaviour<DateTimeManager>.Instance.BorderWeekInt;
            return ArrayHelper.Contains<int>(intArrayOr, borderWeekInt);
        }
    }

    public QuestAreaMasterModel GetArea()
    {
        return SingletonMonoBehaviour<MasterManager>.Instance.GetQuestAreaMaster(this.areaId);
    }

    public bool isPlayLimit
    {
        get
        {
            // Only a positive playCount counts as a play limit.
            return this.playCount > 0;
        }
    }

    public int getCountRemain
    {
        get
        {
            return SingletonMonoBehaviour<UserManager>.Instance.User.GetQuestBlockState_CountRemain(this.id);
        }
    }
}

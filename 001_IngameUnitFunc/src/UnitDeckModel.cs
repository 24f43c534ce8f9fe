/// <summary>
/// Reads and writes the deck's four unit ids, unit0 to unit3, slot by slot and counts the filled
/// slots. The deck's quest and rescue state is read from UserManager by deckId.
/// </summary>
public class UnitDeckModel : PlayerDeckBaseModel
{
	// Properties
	public long[] Uids
	{
		get
		{
			// Each read builds a new array, so GetUid allocates on every call, and writing to the
			// array leaves the deck unchanged.
			return new long[] { unit0, unit1, unit2, unit3 };
		}
	}

	public int Length
	{
		get
		{
			return Constants.DECK_SLOT_MAX;
		}
	}

	public int UnitCount
	{
		get
		{
			int num = 0;
			// A slot counts as filled when its uid is nonzero.
			if (unit0 != 0)
			{
				num++;
			}
			if (unit1 != 0)
			{
				num++;
			}
			if (unit2 != 0)
			{
				num++;
			}
			if (unit3 != 0)
			{
				num++;
			}
			return num;
		}
	}

	public bool IsQuestRestartable
	{
		get
		{
			// A restart needs a playing quest and a rescue state of Normal or RescueDone;
			// WaitingForRescue and any other value return false.
			if (!IsPlaying)
			{
				return false;
			}
			Types.RescueType rescueType = (Types.RescueType)rescue;
			switch (rescueType)
			{
			case Types.RescueType.Normal:
			case Types.RescueType.RescueDone:
				return true;
			default:
				return false;
			case Types.RescueType.WaitingForRescue:
				return false;
			}
		}
	}

	public bool IsRescueDone
	{
		get
		{
			return rescue == 2;
		}
	}

	public bool IsInRescue
	{
		get
		{
			return rescue != 0;
		}
	}

	public bool IsPlaying
	{
		get
		{
			return SingletonMonoBehaviour<UserManager>.Instance.User.QuestState_IsPlaying(deckId);
		}
	}

	public bool IsEmpty
	{
		get
		{
			return UnitCount == 0;
		}
	}

	public Types.RescueType Rescue
	{
		get
		{
			return (Types.RescueType)rescue;
		}
		set
		{
			rescue = (int)value;
		}
	}

	public PlayerQuestStateModel QuestState
	{
		get
		{
			return SingletonMonoBehaviour<UserManager>.Instance.User.GetQuestState(deckId);
		}
	}

	// Constructors
	public UnitDeckModel()
	{
	}

	public UnitDeckModel(UnitDeckModel orig) : base(orig)
	{
	}

	// Methods
	public bool Contains(long uid)
	{
		if (unit0 == uid)
		{
			return true;
		}
		if (unit1 == uid)
		{
			return true;
		}
		if (unit2 == uid)
		{
			return true;
		}
		if (unit3 == uid)
		{
			return true;
		}
		return false;
	}

	public long GetUid(int slot)
	{
		return Uids[slot];
	}

	public void SetUid(int slot, long uid)
	{
		// Slots other than 0 to 3 are ignored.
		switch (slot)
		{
		case 0:
			unit0 = uid;
			break;
		case 1:
			unit1 = uid;
			break;
		case 2:
			unit2 = uid;
			break;
		case 3:
			unit3 = uid;
			break;
		}
	}

	public void SetEmpty(int slot)
	{
		SetUid(slot, Constants.INVALID_UNIT_UID);
	}

	public void CopyFrom(UnitDeckModel other)
	{
		// Copies the deck slot by slot through SetUid, for Length slots.
		for (int i = 0; i < Length; i++)
		{
			SetUid(i, other.GetUid(i));
		}
	}
}

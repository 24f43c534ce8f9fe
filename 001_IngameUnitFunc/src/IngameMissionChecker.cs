/*
 * Decides whether a stage mission's condition was met by reading the finished run from the
 * GameRuleManager singleton's StagePrepare.progress. The non-generic Create reads the mission type
 * id from the player mission and picks a nested subclass. Each subclass is built through
 * Create<T>, which calls Setup to store the cleared flag, the player mission and its master
 * mission. Callers then ask IsMatch, which every subclass overrides to compare mission.cond1 or
 * the live progress values. An unknown type falls back to the base class, whose IsMatch returns
 * false.
 */
using System;

public class IngameMissionChecker
{
	public bool cleared;
	public PlayerMissionModel plMission;
	public MissionMasterModel mission;

	public void Setup( PlayerMissionModel _plMission, bool _cleared )
	{
		cleared = _cleared;
		plMission = _plMission;
		mission = plMission.Mission;
	}

	/// <summary>
	/// The new() constraint lets one helper build any subclass. Setup runs before the checker is
	/// returned, because every IsMatch override reads the cleared and mission fields that Setup
	/// fills.
	/// </summary>
	public static IngameMissionChecker Create<T>( PlayerMissionModel _plMission, bool _cleared ) where T : IngameMissionChecker, new()
	{
		T checker = new T();
		checker.Setup( _plMission, _cleared );
		return checker;
	}

	public static IngameMissionChecker Create( PlayerMissionModel _plMission, bool _cleared )
	{
		IngameMissionChecker result = null;

		// Each listed type id maps to one nested checker. Any other id gets a plain
		// IngameMissionChecker, which never matches.
		switch( _plMission.Mission.MissionType.Id )
		{
			case MissionTypeMasterModel.EnId.PartyUnitCountMin :
				result = Create<PartyUnitCountMin>( _plMission, _cleared );
				break;
			case MissionTypeMasterModel.EnId.PartyElemOnly :
				result = Create<PartyElemOnly>( _plMission, _cleared );
				break;
			case MissionTypeMasterModel.EnId.PartyElemIgnore :
				result = Create<PartyElemIgnore>( _plMission, _cleared );
				break;
			case MissionTypeMasterModel.EnId.Score :
				result = Create<Score>( _plMission, _cleared );
				break;
			case MissionTypeMasterModel.EnId.Floor :
				result = Create<Floor>( _plMission, _cleared );
				break;
			case MissionTypeMasterModel.EnId.BanSAct :
				result = Create<BanSAct>( _plMission, _cleared );
				break;
			case MissionTypeMasterModel.EnId.StandActCountMin :
				result = Create<StandActCountMin>( _plMission, _cleared );
				break;
			case MissionTypeMasterModel.EnId.DestroyThemAll :
				result = Create<DestroyThemAll>( _plMission, _cleared );
				break;
			default :
				result = Create<IngameMissionChecker>( _plMission, _cleared );
				break;
		}
		return result;
	}

	public virtual bool IsMatch()
	{
		return false;
	}

	/// <summary>
	/// 編成チップ数が指定以内
	/// </summary>
	public class PartyUnitCountMin : IngameMissionChecker
	{
		public override bool IsMatch()
		{
			// The party checks, the skill check and the enemy check all require the stage to have
			// been cleared before any other condition is looked at.
			if( !cleared )
			{
				return false;
			}
			int num = mission.cond1;
			// The owned party size must not exceed cond1. For example, with cond1 = 4 a party of 3
			// or 4 units passes and a party of 5 fails.
			return SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.ownUnits.Count <= num;
		}
	}

	/// <summary>
	/// 編成チップが指定属性のみ
	/// </summary>
	public class PartyElemOnly : IngameMissionChecker
	{
		public override bool IsMatch()
		{
			if( !cleared )
			{
				return false;
			}
			// cond1 holds the element as an integer and is cast to the element enum for
			// comparison.
			Types.ElementType elemId = (Types.ElementType)mission.cond1;

			// The first unit whose element differs ends the check with false. An empty party never
			// enters the loop and so passes.
			foreach( PlayerUnitBaseModel current in SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.ownUnits )
			{
				IUnitWithLvModel unitWithLv = PlayerUnitModel.GetUnitWithLv( current );
				if( unitWithLv.ElemId != elemId )
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 編成チップが指定属性を無視
	/// </summary>
	public class PartyElemIgnore : IngameMissionChecker
	{

		public override bool IsMatch()
		{
			if( !cleared )
			{
				return false;
			}
			Types.ElementType elemId = (Types.ElementType)mission.cond1;

			// This is the reverse of PartyElemOnly: any single unit of the cond1 element fails the
			// mission.
			foreach( PlayerUnitBaseModel current in SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.ownUnits )
			{
				IUnitWithLvModel unitWithLv = PlayerUnitModel.GetUnitWithLv( current );
				if( unitWithLv.ElemId == elemId )
				{
					return false;
				}
			}
			return true;
		}
	}


	/// <summary>
	/// 指定したスキルを使用せずクリア
	/// </summary>
	public class BanSAct : IngameMissionChecker
	{
		public override bool IsMatch()
		{
			if( !cleared )
			{
				return false;
			}
			// The quest's used skill count must be zero. cond1 is not consulted here.
			int num = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.quest.CalcUsedSActCount();
			bool flag = num == 0;
			return flag;
		}
	}

	/// <summary>
	/// 指定スキル発動数以上
	/// </summary>
	public class StandActCountMin : IngameMissionChecker
	{
		public override bool IsMatch()
		{
			return false;
		}
	}

	/// <summary>
	/// 敵を全滅させる
	/// </summary>
	public class DestroyThemAll : IngameMissionChecker
	{
		public override bool IsMatch()
		{
			if( !cleared )
			{
				return false;
			}
			// Passes once the count of dead enemies reaches the sector's total. For example, 12
			// total and 12 dead gives true.
			int totalEnemyCount = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.playSector.totalEnemyCount;
			int deadEnemyCount = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.quest.deadEnemyCount;
			return totalEnemyCount <= deadEnemyCount;
		}
	}

	/// <summary>
	/// 規定スコア以上
	/// </summary>
	public class Score : IngameMissionChecker
	{
		public override bool IsMatch()
		{
			// Unlike the party and enemy checks, this one does not look at cleared, so a failed
			// run can still pass on score alone. For example, cond1 = 5000 passes with a score of
			// 5000 or more.
			int num = mission.cond1;
			int num2 = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.quest.score;
			return num <= num2;
		}
	}

	/// <summary>
	/// 規定フロア以上
	/// </summary>
	public class Floor : IngameMissionChecker
	{
		public override bool IsMatch()
		{
			int num = mission.cond1;
			// floorIndex counts from zero, so 1 is added before comparing it with cond1. For
			// example, cond1 = 3 is met at floorIndex 2.
			int num2 = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.quest.floorIndex + 1;
			return num <= num2;
		}
	}
}

/*
 * Checks a unit deck against one deck rule. Each deck uid is mapped to the attribute that ruleType
 * tests (rarity, unit id or element id), with 0 kept for empty slots. ruleValues is parsed as
 * comma-separated integers, and one branch per rule type compares the two lists. Each branch drops
 * empty slots before comparing, and an unrecognized ruleType passes.
 */
using System.Linq;
using System.Collections.Generic;

public class DeckRuleMasterModel : DeckRuleMasterBaseModel
{
	const int TARGET_RANKS_NOUSE = 1; // 指定されたランクのユニットが存在したらNG
	const int TARGET_UNITS_NOUSE = 2; // 指定されたユニットが存在したらNG
	const int TARGET_UNITS_REQUIRE = 3;   // 指定されたユニットが同じ数存在したらOK
	const int TARGET_ELEMS_ONLY = 4;  // 指定された属性のユニットのみデッキにセットできる
	const int TARGET_COUNT_ORLESS = 5;// N体以下
	
	public DeckRuleMasterModel()
	{
	}

	public DeckRuleMasterModel( DeckRuleMasterBaseModel baseModel ) : base(baseModel)
	{
	}

	public bool CheckDeckRule( UnitDeckModel deck )
	{
		List<int> unitInfos = ListHelper.Map(deck.Uids
			, uid =>
			{
				if( uid == 0 ) return 0;
				var unit = UserManager.Instance.User.GetUnit(uid);
				switch( ruleType ) {
				case TARGET_RANKS_NOUSE:	return unit.Master.rarity;
				case TARGET_UNITS_NOUSE:	return unit.unitId;
				case TARGET_UNITS_REQUIRE:	return unit.unitId;
				case TARGET_ELEMS_ONLY:		return unit.Master.elemId;
				default:					return unit.unitId;
				}
			});

		List<int> checkValues = ListHelper.Map(ruleValues.Split(',')
			,str =>
			{
				// Any non-integer entry throws FormatException, so the check fails with an
				// exception rather than returning false.
				return int.Parse(str);
			});

		// 全体数比較
		if( ruleType == TARGET_COUNT_ORLESS ) {
			// 未セットは無視
			unitInfos.RemoveAll( value => value == 0 );

			// Only the first value is read. With ruleValues "3" and slots {12,0,7,9}, three units
			// remain, and 3 >= 3 passes.
			if( checkValues[0] >= unitInfos.Count ) { return true; }
			
			return false;
		}

		if( ruleType == TARGET_UNITS_REQUIRE ) {
			// 未セットは無視
			unitInfos.RemoveAll( value => value == 0 );

			// Each deck unit removes one matching entry, so duplicates are matched one for one.
			// Required "5,5" with deck {5,8} leaves {5} and fails, while extra deck units are
			// allowed.
			unitInfos.ForEach( value => checkValues.Remove(value) );
			return checkValues.Count == 0;
		}
		
		// 含まれてるかどうか
		if( ruleType == TARGET_ELEMS_ONLY ) {
			bool isOk = true;
			// 未セットは無視
			unitInfos.RemoveAll( value => value == 0 );

			unitInfos.ForEach(
				value => {
					if( !checkValues.Contains( value ) ) {
						isOk = false;
					}
				}
			);
			return isOk;
		}

		// 含まれてない事の確認
		if(( ruleType == TARGET_RANKS_NOUSE )
		|| ( ruleType == TARGET_UNITS_NOUSE )
		){
			bool isOk = true;
			// 未セットは無視
			unitInfos.RemoveAll( value => value == 0 );

			unitInfos.ForEach(
				value => {
					if( checkValues.Contains( value ) ) {
						isOk = false;
					}
				}
			);
			return isOk;
		}

		return true;
	}
}

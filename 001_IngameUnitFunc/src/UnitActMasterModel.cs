/*
 * Turns a name, a note and a list of function ids into an act holding the matching
 * UnitFuncMasterModel entries. Both factories leave funcs with at least one entry, falling back to
 * UnitFuncMasterModel.Empty, so FirstFunc can read index 0.
 */
using UnityEngine.Assertions;
using System;
using System.Collections.Generic;
using System.Linq;

public class UnitActMasterModel
{
	public string name;
	public string note;
	public UnitFuncMasterModel[] funcs;
	public UnitActMasterModel()
	{
	}


	public static UnitActMasterModel Create( string name, string note, params int[] funcIds )
	{
		var model = new UnitActMasterModel();
		model.name = name;
		model.note = note;

		var funcModels = new List<UnitFuncMasterModel>();
		foreach( int funcId in funcIds )
		{
			// Id 0 marks an unused slot. Ids for which the UnitFuncMasters lookup returns null are
			// dropped as well. For example, ids 5, 0, 7 with 7 not found give funcs = [func 5].
			if( funcId == 0 )
			{
				continue;
			}

			var funcModel = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.GetOrNullWithAssert( funcId );
			if( funcModel != null )
			{
				funcModels.Add( funcModel );
			}
		}
		
		if( funcModels.Count <= 0 )
		{
			funcModels.Add( UnitFuncMasterModel.Empty );
		}
		model.funcs = funcModels.ToArray();

		// At this point funcs is never empty, so an unnamed act takes its first function's name,
		// which is Empty's name if nothing matched.
		if( string.IsNullOrEmpty(model.name) == true )
		{
			model.name = model.FirstFunc.name;
		}
		return model;
	}
	
	public static UnitActMasterModel CreateDoNothing( string name, string note ) //Move系で行動先がなくなったときDoNothingにしたいとき用
	{
		var model = new UnitActMasterModel();
		model.name = name;
		model.note = note;
		
		var funcModels = new List<UnitFuncMasterModel>();
		funcModels.Add( UnitFuncMasterModel.Empty );
		model.funcs = funcModels.ToArray();
		
		return model;
	}

	public UnitFuncMasterModel FirstFunc
	{
		get
		{
			var funcMaster = this.funcs[0];

			return funcMaster;
		}
	}

	public bool IsEmpty
	{
		get
		{
			return this.funcs.Length <= 0;
		}
	}
}

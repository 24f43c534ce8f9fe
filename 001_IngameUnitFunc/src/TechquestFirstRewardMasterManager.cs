/*
 * Wraps each imported base record in a TechquestFirstRewardMasterModel and keeps the records both
 * in import order in RecordList and keyed by floor in RecordDict; Instance is reached through
 * MasterManager.
 */
using System.Collections;
using System.Collections.Generic;

public class TechquestFirstRewardMasterManager
{
	public static TechquestFirstRewardMasterManager Instance { get { return SingletonMonoBehaviour<MasterManager>.Instance.TechquestFirstRewardMasterManager; } }

	public IList<TechquestFirstRewardMasterModel> RecordList { get; private set; }
	public IDictionary<int, TechquestFirstRewardMasterModel> RecordDict { get; private set; }

	public void Import(TechquestFirstRewardMasterBaseModel[] models) {
		var list = new List<TechquestFirstRewardMasterModel>();
		foreach (var model in models) {
			list.Add(new TechquestFirstRewardMasterModel(model));
		}
		RecordList = list;

		var dict = new SortedDictionary<int, TechquestFirstRewardMasterModel>();
		foreach (var model in list) {
			// With a duplicate floor the later record wins in RecordDict, while RecordList keeps
			// both.
			dict[model.floor] = model;
		}
		RecordDict = dict;
	}
}

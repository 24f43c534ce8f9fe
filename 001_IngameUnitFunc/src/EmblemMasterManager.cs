using System;
using System.Collections.Generic;

/// <summary>
/// Emblems (m_emblems) by id. A player without an emblem shows the level instead.
/// </summary>
public class EmblemMasterManager
{
	public static EmblemMasterManager Instance { get { return SingletonMonoBehaviour<MasterManager>.Instance.EmblemMasterManager; } }

	IDictionary<int, EmblemMasterModel> emblems = new SortedDictionary<int, EmblemMasterModel>();

	public void Import(EmblemMasterBaseModel[] models)
	{
		var dict = new SortedDictionary<int, EmblemMasterModel>();
		foreach (var model in models)
		{
			dict.AddWithAssertUnique(model.id, new EmblemMasterModel(model));
		}
		emblems = dict;
	}

	public EmblemMasterModel GetOrException(int id)
	{
		EmblemMasterModel model;
		if (!emblems.TryGetValue(id, out model))
		{
			throw new KeyNotFoundException("m_emblems.id: " + id);
		}
		return model;
	}

	public string GetName(int id)
	{
		return GetOrException(id).name;
	}

	/// <summary>
	/// The emblem's name, or "Lv.N" when the id is 0 (no emblem).
	/// </summary>
	public string GetEmblemNameOrLvText(int emblemId, int level)
	{
		if (emblemId == 0)
		{
			return "Lv." + level;
		}
		return GetName(emblemId);
	}
}

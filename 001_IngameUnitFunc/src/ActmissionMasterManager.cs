/*
 * Keeps act mission masters keyed by id, in ascending id order; Import replaces the whole table
 * instead of merging into it.
 */
using System.Collections.Generic;

/// <summary>
/// Act missions (m_actmissions) by id.
/// </summary>
public class ActmissionMasterManager
{
	public IDictionary<int, ActmissionMasterModel> Actmissions { get; private set; }

	public ActmissionMasterManager()
	{
		Actmissions = new SortedDictionary<int, ActmissionMasterModel>();
	}

	public void Import(ActmissionMasterBaseModel[] models)
	{
		var dict = new SortedDictionary<int, ActmissionMasterModel>();
		foreach (var model in models)
		{
			dict.AddWithAssertUnique(model.id, new ActmissionMasterModel(model));
		}
		// Swapped in after the loop, so the old table stays if adding a model throws.
		Actmissions = dict;
	}
}

/*
 * Game-side host master record; it adds nothing to the base model.
 */
using UnityEngine;

public class HostMasterModel : HostMasterBaseModel
{
	public HostMasterModel()
	{
	}

	public HostMasterModel(HostMasterBaseModel model)
		: base(model)
	{
	}
}

/*
 * Server reply carrying the list of gem packs.
 */
using UnityEngine;

public class GemListResult : WWWModel
{
	public GemMasterModel[]		gems;
	
	public GemListResult()
	{
	}
}

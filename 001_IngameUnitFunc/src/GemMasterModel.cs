/*
 * A gem pack record: id, name, description, base count and bonus count.
 */
using System.CodeDom.Compiler;
using System.Security.Policy;
using UnityEngine;

public class GemMasterModel{
	public string	id;
	public string	name;
	public string	description;
	public int		count;
	public int		countBonus;

	public GemMasterModel()
	{
	}
}

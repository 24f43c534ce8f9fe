/*
 * Fills one result row with an "ID:" label, an "x" count and a new marker shown only for a first
 * acquisition.
 */
using UnityEngine;

public class GachaResultItemController : MonoBehaviour {

	public tk2dTextMesh name;
	public tk2dTextMesh rare;
	public tk2dTextMesh num;
	public GameObject newText;

	public void Set(int _id,int _num,bool _first)
	{
		name.text = "ID:" + _id.ToString();
		num.text = "x" + _num;
		newText.SetActive(_first);
	}
}

using UnityEngine;

/// <summary>
/// A title and a count ("12/100") shown in a menu header.
/// </summary>
public class UIMenuCountController : MonoBehaviour
{
	[SerializeField]
	private GameObject titleObj;
	[SerializeField]
	private GameObject countObj;

	public void SetTitle(string title)
	{
		AnyTextMeshController.GetOrAddComponent(titleObj).Text = title;
	}

	public void SetCount(string count)
	{
		AnyTextMeshController.GetOrAddComponent(countObj).Text = count;
	}

	/// <summary>
	/// Moves the whole counter to a layer and sorting layer, to show over the view that holds it.
	/// </summary>
	public void SetLayer(int layer, string sortingLayerName)
	{
		GameObjectHelper.SetLayerRecursively(gameObject, layer);
		GameObjectHelper.SetSortingLayerRecursively(gameObject, sortingLayerName);
	}
}

using UnityEngine;

/// <summary>
/// Front for the Unity TextMesh on this GameObject: text, size, colour and the renderer's sorting.
/// Size is the TextMesh font size.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class TextMeshController : MonoBehaviour
{
	private TextMesh textMesh;
	public TextMesh TextMesh
	{
		get
		{
			if (textMesh == null)
			{
				textMesh = GameObjectHelper.GetOrAddComponent<TextMesh>(gameObject);
			}
			return textMesh;
		}
	}

	public string Text
	{
		get { return TextMesh.text; }
		set { TextMesh.text = value; }
	}

	public float Size
	{
		get { return TextMesh.fontSize; }
		set { TextMesh.fontSize = Mathf.RoundToInt(value); }
	}

	public Color Color
	{
		get { return TextMesh.color; }
		set { TextMesh.color = value; }
	}

	public string SortingLayer
	{
		get { return TextRenderer.sortingLayerName; }
		set { TextRenderer.sortingLayerName = value; }
	}

	public int SortingOrder
	{
		get { return TextRenderer.sortingOrder; }
		set { TextRenderer.sortingOrder = value; }
	}

	private Renderer TextRenderer
	{
		get { return GameObjectHelper.GetOrAddComponent<MeshRenderer>(gameObject); }
	}
}

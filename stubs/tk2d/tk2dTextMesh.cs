// Stand-in for 2D Toolkit's tk2dTextMesh and tk2dFontData: a text label that keeps its text, colour,
// font, scale and sorting order. Nothing is drawn, so Commit has nothing to do.
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public tk2dFontData font;
	public Vector3 scale = Vector3.one;
	public int SortingOrder;

	public void Commit()
	{
	}
}

// Stand-in for 2D Toolkit's tk2dTextMesh and tk2dFontData: a text label that keeps its text, colour,
// font, scale and sorting order. Commit makes the set text the shown text (ShownText); nothing is drawn.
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

	/// The text as of the last Commit.
	public string ShownText { get; private set; } = "";
	public Color ShownColor { get; private set; } = Color.white;

	public void Commit()
	{
		ShownText = text;
		ShownColor = color;
	}
}

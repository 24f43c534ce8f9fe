using UnityEngine;

/// <summary>
/// A label drawn as a text and its shadow copy below it: every TextMeshController under this
/// object shows the same text.
/// </summary>
public class ShadowTextController : MonoBehaviour
{
	private TextMeshController[] textMeshes;

	private TextMeshController[] TextMeshes
	{
		get
		{
			if (textMeshes == null || textMeshes.Length == 0)
			{
				textMeshes = gameObject.GetComponentsInChildren<TextMeshController>(true);
			}
			return textMeshes;
		}
	}

	public string Text
	{
		get
		{
			var texts = TextMeshes;
			return texts.Length == 0 ? string.Empty : texts[0].Text;
		}
		set
		{
			foreach (var text in TextMeshes)
			{
				text.Text = value;
			}
		}
	}
}

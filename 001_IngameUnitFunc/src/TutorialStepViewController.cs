using UnityEngine;

/// <summary>
/// The view of one tutorial step, made from the step's prefab: shows the step's two texts.
/// </summary>
public class TutorialStepViewController : MonoBehaviour
{
	[SerializeField]
	private GameObject text1Obj;
	[SerializeField]
	private GameObject text2Obj;

	public void Setup(TutorialStepMasterModel master)
	{
		SetText(text1Obj, master.text1);
		SetText(text2Obj, master.text2);
	}

	private static void SetText(GameObject textObj, string text)
	{
		if (textObj == null)
		{
			return;
		}
		textObj.SetActive(!string.IsNullOrEmpty(text));
		AnyTextMeshController.GetOrAddComponent(textObj).Text = text ?? string.Empty;
	}
}

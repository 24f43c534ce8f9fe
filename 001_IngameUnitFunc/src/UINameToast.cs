using System.Collections;
using UnityEngine;

/// <summary>
/// A short-lived name balloon over an icon. The owner turns the object off and on before each call,
/// which restarts it; it hides itself after ShowTime seconds.
/// </summary>
public class UINameToast : MonoBehaviour
{
	private const float ShowTime = 2.0f;

	[SerializeField]
	private GameObject nameTextObj;
	/// <summary>
	/// Offset of the balloon from the icon it names.
	/// </summary>
	[SerializeField]
	private Vector3 offset = new Vector3(0f, 80f, -5f);

	/// <summary>
	/// pos is the icon's local position in the same parent as this balloon.
	/// </summary>
	public void SetName(Vector3 pos, string name)
	{
		transform.localPosition = pos + offset;
		Show(name);
	}

	/// <summary>
	/// For an icon in a scrolled list: pos is the icon's position in the content and contentX the
	/// content's scroll offset.
	/// </summary>
	public void SetScrollName(Vector3 pos, float contentX, string name)
	{
		transform.localPosition = new Vector3(pos.x + contentX, pos.y, pos.z) + offset;
		Show(name);
	}

	private void Show(string name)
	{
		AnyTextMeshController.GetOrAddComponent(nameTextObj != null ? nameTextObj : gameObject).Text = name;
		StopAllCoroutines();
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(HideRoutine());
		}
	}

	private IEnumerator HideRoutine()
	{
		yield return new WaitForSeconds(ShowTime);
		gameObject.SetActive(false);
	}
}

using UnityEngine;

/// <summary>
/// The home screen's notice badge: a hopping mark that can be switched off.
/// </summary>
public class UIInfoJumpController : MonoBehaviour
{
	[SerializeField]
	private UICountJumpController countJump;

	private UICountJumpController CountJump
	{
		get
		{
			if (countJump == null)
			{
				countJump = GameObjectHelper.GetOrAddComponent<UICountJumpController>(gameObject);
			}
			return countJump;
		}
	}

	public bool IsActive
	{
		get { return gameObject.activeSelf; }
		set
		{
			gameObject.SetActive(value);
			if (!value)
			{
				CountJump.Setup(string.Empty);
			}
		}
	}

	public void Setup(string mark)
	{
		gameObject.SetActive(true);
		CountJump.Setup(mark);
	}
}

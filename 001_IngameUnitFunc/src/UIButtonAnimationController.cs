using System.Collections;
using UnityEngine;

/// <summary>
/// The flash of a pressed tab button: the sprites under this object light up in a colour and fade
/// back to their own colours.
/// </summary>
public class UIButtonAnimationController : MonoBehaviour
{
	private const float AnimationTime = 0.3f;

	private ColoredObjectCollection colors;
	private Color flashColor = Color.white;

	private ColoredObjectCollection Colors
	{
		get
		{
			if (colors == null)
			{
				colors = GameObjectHelper.GetOrAddComponent<ColoredObjectCollection>(gameObject);
				colors.Reset();
			}
			return colors;
		}
	}

	/// <summary>
	/// The colour the next animation flashes in.
	/// </summary>
	public void InitColor(Color color)
	{
		flashColor = color;
		Colors.ResetColor();
	}

	public void StartAnimation()
	{
		StopAllCoroutines();
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(FlashRoutine());
		}
	}

	private IEnumerator FlashRoutine()
	{
		for (float time = 0f; time < AnimationTime; time += Time.deltaTime)
		{
			float rate = time / AnimationTime;
			Colors.SetColor(Color.Lerp(flashColor, Color.white, rate));
			yield return null;
		}
		Colors.ResetColor();
	}
}

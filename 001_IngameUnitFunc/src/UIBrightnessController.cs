using UnityEngine;

/// <summary>
/// Dims or restores this object and its children: brightness scales the colours they had when first
/// dimmed (1 is the original look).
/// </summary>
public class UIBrightnessController : MonoBehaviour
{
	private ColoredObjectCollection colors;

	public void SetBrightness(float brightness)
	{
		if (colors == null)
		{
			colors = GameObjectHelper.GetOrAddComponent<ColoredObjectCollection>(gameObject);
			colors.Reset();
		}
		colors.SetBrightness(brightness);
	}
}

using UnityEngine;

/// <summary>
/// Grays a button out: it is drawn at half brightness and its collider stops taking taps.
/// </summary>
public class UIButtonGrayout : MonoBehaviour
{
	private const float GrayBrightness = 0.5f;

	private ColoredObjectCollection colors;

	public void Grayout(bool grayout)
	{
		if (colors == null)
		{
			colors = GameObjectHelper.GetOrAddComponent<ColoredObjectCollection>(gameObject);
			colors.Reset();
		}
		colors.SetBrightness(grayout ? GrayBrightness : 1f);
		var collider = GetComponent<Collider>();
		if (collider != null)
		{
			collider.enabled = !grayout;
		}
	}
}

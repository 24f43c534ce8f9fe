using UnityEngine;

/// <summary>
/// A box showing how many rescue requests the player has left.
/// </summary>
public class UIRescueCountBox : MonoBehaviour
{
	[SerializeField]
	private GameObject countTextObj;

	private int rescueCount;

	public int RescueCount
	{
		get { return rescueCount; }
		set
		{
			rescueCount = value;
			if (countTextObj != null)
			{
				AnyTextMeshController.GetOrAddComponent(countTextObj).Text = value.ToString();
			}
		}
	}
}

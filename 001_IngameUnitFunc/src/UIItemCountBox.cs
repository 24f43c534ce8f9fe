using UnityEngine;

/// <summary>
/// A box showing an item's icon and how many of it the player holds.
/// </summary>
public class UIItemCountBox : MonoBehaviour
{
	[SerializeField]
	private tk2dBaseSprite itemSprite;
	[SerializeField]
	private GameObject countTextObj;

	private int itemCount;
	private string itemSpriteName;

	public int ItemCount
	{
		get { return itemCount; }
		set
		{
			itemCount = value;
			if (countTextObj != null)
			{
				AnyTextMeshController.GetOrAddComponent(countTextObj).Text = value.ToString();
			}
		}
	}

	public string ItemSpriteName
	{
		get { return itemSpriteName; }
		set
		{
			itemSpriteName = value;
			if (itemSprite != null)
			{
				BundleSpriteSwitcher.AddComponentTo(itemSprite).SwitchByItemSpriteName(value, null);
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// One dress (buff or debuff) icon on a unit's HUD panel. The panel sets which dress it shows and
/// whether it flashes (the dress's last turn).
/// </summary>
public class IngameUIDressIconController : MonoBehaviour
{
	[SerializeField]
	tk2dSprite iconSprite;
	[SerializeField]
	Animation flashAnim;

	IngameColorAnimController iconColor;
	bool isFlashing;

	void Awake()
	{
		if (this.iconSprite == null)
		{
			this.iconSprite = GetComponent<tk2dSprite>();
		}
		if (this.iconSprite != null)
		{
			this.iconColor = this.iconSprite.gameObject.GetComponent<IngameColorAnimController>();
		}
	}

	/// <summary>
	/// Shows the dress's icon. A dress with no icon in the collection hides the sprite.
	/// </summary>
	public void SetIconSprite(IngameUnitFunc.Dress dress)
	{
		if (this.iconSprite == null)
		{
			return;
		}
		var name = DressType.GetDressIconName(dress);
		var spriteId = string.IsNullOrEmpty(name) || this.iconSprite.Collection == null
			? -1
			: this.iconSprite.Collection.GetSpriteIdByName(name, -1);
		this.iconSprite.gameObject.SetActive(spriteId != -1);
		if (spriteId != -1)
		{
			this.iconSprite.SetSprite(spriteId);
		}
	}

	/// <summary>
	/// Starts or stops the flash. Stopping puts the colour back to white, since the flash may stop
	/// mid-tint.
	/// </summary>
	public void IsFlashing(bool flashing)
	{
		if (this.isFlashing == flashing)
		{
			return;
		}
		this.isFlashing = flashing;
		if (this.flashAnim == null)
		{
			return;
		}
		if (flashing)
		{
			this.flashAnim.Play();
		}
		else
		{
			this.flashAnim.Stop();
			if (this.iconColor != null)
			{
				this.iconColor.Color = Color.white;
			}
		}
	}

	public void RemoveUiDressIcon()
	{
		Destroy(this.gameObject);
	}
}

using UnityEngine;

/// <summary>
/// Holds the colour of the sprite or text mesh on its GameObject so that animation clips (which
/// key the serialized colour) and code can drive it; the colour is pushed to the target whenever
/// it is set and after every frame's animation.
/// </summary>
public class IngameColorAnimController : MonoBehaviour
{
	[SerializeField]
	Color color = Color.white;

	tk2dBaseSprite sprite;
	tk2dTextMesh textMesh;
	bool isTargetSet;

	public Color Color
	{
		get { return this.color; }
		set
		{
			this.color = value;
			this.Apply();
		}
	}

	/// <summary>
	/// Points the controller at a sprite elsewhere, such as a thumbnail made at run time. The
	/// sprite takes the current colour at once.
	/// </summary>
	public void SetComponent(tk2dBaseSprite target)
	{
		this.sprite = target;
		this.textMesh = null;
		this.isTargetSet = true;
		this.Apply();
	}

	void FindTarget()
	{
		if (this.isTargetSet)
		{
			return;
		}
		this.isTargetSet = true;
		this.sprite = GetComponent<tk2dBaseSprite>();
		if (this.sprite == null)
		{
			this.textMesh = GetComponent<tk2dTextMesh>();
		}
	}

	void LateUpdate()
	{
		this.Apply();
	}

	void Apply()
	{
		this.FindTarget();
		if (this.sprite != null)
		{
			this.sprite.color = this.color;
		}
		else if (this.textMesh != null)
		{
			this.textMesh.color = this.color;
		}
	}
}

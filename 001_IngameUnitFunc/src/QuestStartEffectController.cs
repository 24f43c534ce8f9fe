/*
 * Fades the quest start effect. Awake makes the start, left and right sprites transparent, and
 * Update copies the serialized alpha onto all three every frame, so animating that field fades
 * them together. Restart replays the Animation's default clip.
 */
using UnityEngine;

/// <summary>
/// クエストスタート演出
/// </summary>
public class QuestStartEffectController : MonoBehaviour 
{
	[SerializeField]
	GameObject startObj;
	[SerializeField]
	GameObject leftObj;
	[SerializeField]
	GameObject rightObj;
	tk2dSprite startSprite;
	tk2dSprite leftSprite;
	tk2dSprite rightSprite;
	/// <summary>
	/// 0 is transparent and 1 is opaque; the sprites keep a white tint.
	/// </summary>
	[SerializeField]
	float alpha;

	void Awake()
	{
		this.startSprite = GameObjectHelper.GetComponent<tk2dSprite>(this.startObj);
		this.leftSprite = GameObjectHelper.GetComponent<tk2dSprite>(this.leftObj.transform.FindChild("left").gameObject);
		this.rightSprite = GameObjectHelper.GetComponent<tk2dSprite>(this.rightObj.transform.FindChild("right").gameObject);
		this.startSprite.color = new Color(1f, 1f, 1f, 0f);
		this.leftSprite.color = new Color(1f, 1f, 1f, 0f);
		this.rightSprite.color = new Color(1f, 1f, 1f, 0f);
	}

	void Update () 
	{
		this.startSprite.color = new Color(1f, 1f, 1f, this.alpha);
		this.leftSprite.color = new Color(1f, 1f, 1f, this.alpha);
		this.rightSprite.color = new Color(1f, 1f, 1f, this.alpha);
	}

	public void Restart()
	{
		this.gameObject.GetComponent<Animation>().Play();
	}
}

/*
 * Displays one gem purchase entry and forwards taps to an externally set OnTouch action. Awake
 * caches the label components and every child sprite and text, so Setup and SortingOrder need
 * Awake to have run first.
 */
using UnityEngine;


public class GemItemController : MonoBehaviour
{
	[SerializeField]
	GameObject nameLabelObj;
	TextMeshController nameLabel;

	[SerializeField]
	GameObject countLabelObj;
	TextMeshController countLabel;

	[SerializeField]
	GameObject countTotalLabelObj;
	TextMeshController countTotalLabel;

	[SerializeField]
	GameObject priceLabelObj;
	TextMeshController priceLabel;

	tk2dBaseSprite[] sprites;

	TextMeshController[] textMeshes;

	System.Action onTouch = null;

	public System.Action OnTouch
	{
		get { return onTouch; }
		set { onTouch = value; }
	}

	public GemModel Model{ get; private set; }

	/// <summary>
	/// Write-only setter that applies one sorting order to every child sprite and text found in
	/// Awake, so they draw as one layer.
	/// </summary>
	public int SortingOrder
	{
		set
		{
			foreach (var sprite in sprites)
			{
				sprite.SortingOrder = value;
			}

			foreach (var textMesh in textMeshes)
			{
				textMesh.SortingOrder = value;
			}
		}
	}

	void Awake()
	{
		nameLabel = GameObjectHelper.GetComponent<TextMeshController>(nameLabelObj);
		countLabel = GameObjectHelper.GetComponent<TextMeshController>(countLabelObj);
		countTotalLabel = GameObjectHelper.GetComponent<TextMeshController>(countTotalLabelObj);
		priceLabel = GameObjectHelper.GetComponent<TextMeshController>(priceLabelObj);

		sprites = base.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		textMeshes = base.gameObject.GetComponentsInChildren<TextMeshController>();
	}

	public void Setup(GemModel model)
	{
		Model = model;
		nameLabel.Text = model.name;
		// The first label shows the base count and the bonus separately, the second shows
		// model.Count.
		countLabel.Text = string.Format(TextHelper.Get(21001), model.count, model.countBonus);
		countTotalLabel.Text = string.Format(TextHelper.Get(21000), model.Count);
		priceLabel.Text = model.PriceName;
	}

	public void TriggerPurchase()
	{
		if (onTouch != null)
		{
			onTouch();
		}
	}
}

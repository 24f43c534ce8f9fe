/*
 * Shows a unit icon with a rarity sprite, a frame and a new marker, which expands horizontally
 * when PlayEffect runs. A tap passes the unit model to the callback given to Set.
 */
using UnityEngine;



public class GetUnitIconController : MonoBehaviour {

	[SerializeField]
	PrefabInPrefab uiUnitIconPrefab;

	UIUnitIcon1Controller uiUnitIcon;

	[SerializeField]
	tk2dSprite rarity;

	[SerializeField]
	tk2dSprite frame;

	[SerializeField]
	GameObject newObj;

	[SerializeField]
	GameObject iconParent;

	PlayerUnitModel model;
	System.Action<PlayerUnitModel> whenPush;

	const string _baseSpriteName = "unit_box_font_01_";
	
	/// <summary>
	/// Indexed by Master.rarity from 0 to 10; a higher rarity throws.
	/// </summary>
	string[] spriteNames = new string[]{
		_baseSpriteName + "02",
		_baseSpriteName + "10",
		_baseSpriteName + "09",
		_baseSpriteName + "08",
		_baseSpriteName + "07",
		_baseSpriteName + "06",
		_baseSpriteName + "05",
		_baseSpriteName + "04",
		_baseSpriteName + "03",
		_baseSpriteName + "02",
		_baseSpriteName + "01"
	};

	public void Awake()
	{
		// 初期値は横サイズ0
		transform.localScale = new Vector3 (0, 1, 1);


		// get prefabInPrefabs
		uiUnitIcon = uiUnitIconPrefab.GetComponentFromChild<UIUnitIcon1Controller>();
		// set Layer
		uiUnitIcon.gameObject.SetLayerParams2(gameObject.layer, frame.GetComponent<Renderer>().sortingLayerName,0);
	}

	public void Set(GameObject parent,PlayerUnitModel unitModel,bool isNew, int offset_x,int offset_y,System.Action<PlayerUnitModel> _whenPush = null)
	{
		transform.parent = parent.transform;
		// offset_y is negated, so a positive offset moves the icon downward.
		transform.localPosition = new Vector3 (offset_x, -offset_y, 0);

		// The new marker is only ever hidden here, so a new unit relies on the marker being active
		// in the prefab.
		if(!isNew)
		{
			newObj.SetActive(false);
		}
		rarity.SetSprite(spriteNames[unitModel.Master.rarity]);
		uiUnitIcon.UnitImageId = unitModel.UnitWithLv.GetImg().imageId;
		frame.SetSprite(unitModel.Master.FrameName);

		model = unitModel;
		whenPush = _whenPush;


	}

	public void PlayEffect( float delay )
	{
		iTween.ScaleTo (gameObject, iTween.Hash ("x", 1, "time", 1f , "delay", delay));

	}

	void TriggerIcon()
	{
		if(whenPush != null)
		{
			whenPush(model);
		}
	}
}

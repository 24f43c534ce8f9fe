/*
 * Drives one icon cell that shows either a unit or an item. Awake caches sprite, text and helper
 * components from the serialized child objects. The Setup overloads then fill them in. Item ids
 * are classified by MasterDataId.GetMasterDataType: type 0 is drawn as an item with a count, and
 * type 1 is rerouted to the unit path through a PlayerUnitModel built from the numbers.
 * ActiveOption adds overlays or tints through the ColoredObjectCollection on the same object.
 * SetTriggerEvent stores the callbacks that TriggerIcon and TriggerHold pass the unit model or
 * item id to.
 */
using UnityEngine;

public class CommonIconController : MonoBehaviour {

	//サブオブジェクトのプレハブ
	[SerializeField]
	private GameObject frameObj    ;  //枠
	[SerializeField]
	private GameObject elemObj     ;  //属性
	[SerializeField]
	private GameObject iconObj     ;  //アイコン
	[SerializeField]
	private GameObject unitIconObj ;
	[SerializeField]
	private GameObject countObj    ;  //数
	[SerializeField]
	private GameObject levelObj    ;  //ユニットの場合のみLv
	[SerializeField]
	private GameObject levelIconObj;
	[SerializeField]
	private GameObject unitBackObj;
	[SerializeField]
	private GameObject itemBackObj;
	[SerializeField]
	private GameObject itemCountBackObj;

	private tk2dSprite frameSprite;
	private tk2dSprite elemSprite;
	private tk2dSprite iconSprite;
	private tk2dSlicedSprite itemCountBackSprite;
	private tk2dTextMesh countLabel;
	private tk2dTextMesh levelLabel;
	private PrefabInPrefab uiUnitIconPrefab;
	private UIUnitIcon1Controller uiUnitIcon;

	private UITouchController uiTouch;

	//オプション（追加で存在するか存在しないかの部品）
	public enum CommonIconOption
	{
		DefaultColor,	//デフォルト色
		New,			//「new」のマーク
		Rarity,			//レアリティ
		Lock,			//ロック帯
		CountShortage,	//不足状態
		GrayOut,		//灰色に塗られる
		Level,
	}
	
	//オプション（追加で存在するか存在しないかの部品)の実態
	[SerializeField]
	private GameObject[] Options;
	
	public int ItemId {get; private set;}	
	public int ItemCount	{get; private set;}
	
	public int UnitId {get;private set;}
	public int UnitLevel {get;private set;}
	public int UnitFusion {get; private set;}
	private PlayerUnitModel unitModel;
	private System.Action<PlayerUnitModel> whenHold;
	private System.Action<PlayerUnitModel> whenIcon;
	private	System.Action<int> whenItemIcon;
	
	private ColoredObjectCollection colorCollection;
		
	/// <summary>
	/// Every Setup overload and option uses these cached references, so Awake has to run before any
	/// of them is called.
	/// </summary>
	void Awake()
	{
		//サブオブジェクトのコンポーネント取得
		frameSprite = GameObjectHelper.GetComponent<tk2dSprite>(frameObj);
		elemSprite  = GameObjectHelper.GetComponent<tk2dSprite>(elemObj);
		iconSprite  = GameObjectHelper.GetComponent<tk2dSprite>(iconObj);
		itemCountBackSprite= GameObjectHelper.GetComponent<tk2dSlicedSprite>(itemCountBackObj);
		countLabel  = GameObjectHelper.GetComponent<tk2dTextMesh>(countObj);
		levelLabel  = GameObjectHelper.GetComponent<tk2dTextMesh>(levelObj);
		colorCollection	=	GameObjectHelper.GetComponent<ColoredObjectCollection>(this.gameObject);

		uiUnitIconPrefab = GameObjectHelper.GetComponent<PrefabInPrefab>(unitIconObj);
		uiUnitIcon = uiUnitIconPrefab.GetComponentFromChild<UIUnitIcon1Controller>();
		GameObjectHelper.GetComponent<UITouchController>(this.gameObject, out uiTouch);
	}

	/// <summary>
	/// Uses the object's current layer as the base; the overload below takes an explicit base
	/// instead.
	/// </summary>
	public void SetLayer(int layer, string layerName = "Menu")
	{
		IngameHelper.SetLayerParams(this.gameObject, this.gameObject.layer, layerName , layer);
	}
	
	public void SetLayer(int layer, string layerName, int layerBase)
	{
		IngameHelper.SetLayerParams(this.gameObject, layerBase , layerName, layer);
	}
	
	/// <summary>
	/// Returns 0.8 on all axes for ids 1, 10, 11 and 12, and unit scale for any other id.
	/// </summary>
	private Vector3 idToScale(int itemId)
	{
		switch (itemId)
		{
		case 10: case 11: case 12:
		case 1:
			return new Vector3(0.8f, 0.8f, 0.8f);
		default:
			return Vector3.one;
		}
	}


	/*	ユニットアイコン	*/
	public void Setup(PlayerUnitModel _unitModel, System.Action<PlayerUnitModel> _whenSelect = null)
	{
		this.whenHold = _whenSelect;
		this.unitModel = _unitModel;
		
		var unitMaster =	unitModel.Master;
		bool	exist	=	unitMaster != null;
		// Without master data only the back plate stays visible, and the frame, element and level
		// label keep whatever they showed before.
		if(exist == false)
		{
			this.unitBackObj.SetActive(true);
			this.unitIconObj.SetActive(false);
			this.elemObj.SetActive(false);
		}
		else
		{
			this.unitBackObj.SetActive(true);
			this.unitIconObj.SetActive(true);
			this.elemObj.SetActive(true);
			this.frameSprite.SetSprite(unitMaster.FrameName);
			this.elemSprite.SetSprite(unitMaster.ElementName);
			this.uiUnitIcon.UnitImageId = unitMaster.Img.ImageId;
			// Caps the shown level at the master's maximum; lvMax 50 with level 60 shows "50". The
			// label's visibility is not changed here (see ActiveOption Level and IsShowCount).
			this.levelLabel.text = Mathf.Min( unitMaster.lvMax, unitModel.level ).ToString();
		}
		
		//UnitId、UnitLevelを保持
		UnitId	=	unitModel.unitId;
		UnitLevel	=	unitModel.level;
		UnitFusion = unitModel.StarCnt;

		//基本レイヤーはゲーム以外の設定に一致
		IngameHelper.SetLayerParams(this.gameObject, this.gameObject.layer, "Menu", 0);
	}

	
	/*	アイテムアイコン	*/
	public void Setup(int itemId, int itemCount, System.Action<PlayerUnitModel> _whenSelect = null)
	{
		this.whenHold = _whenSelect;	
		
		// With no callback the cell should not take touches, so its BoxCollider is turned off.
		if(this.whenHold == null)
		{
			// このコンポーネントが当たり判定持っている前提でコールしている
			GameObjectHelper.GetComponent<BoxCollider>(this.gameObject).enabled	=	false;
		}
		
		int itemType = MasterDataId.GetMasterDataType(itemId);
		
		// Type 0 lands on case 0 and type 1 on case 10000; any other type matches no case, so
		// nothing is drawn and ItemId and ItemCount are left as they were.
		switch( itemType * 10000 )
		{
		case 0:	//item

			this.itemBackObj.SetActive(true);
			this.iconObj.SetActive(true);
			this.countObj.SetActive(true);
			this.itemCountBackObj.SetActive(true);
			this.unitIconObj.SetActive(false);
	
			this.frameSprite.SetSprite( ResourceHelper.GetItemFrameName(SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId).rarity ) );
			BundleSpriteSwitcher.AddComponentTo(iconSprite).SwitchByItemSpriteName( SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId).SpriteName, null );
			
			
			this.countLabel.text = itemCount.ToString();
			SetCountBackSize();

			//ItemId、ItemCountを保持
			this.ItemId = itemId;
			this.ItemCount = itemCount;
			
			
			break;
		case 10000:	//ユニットだった場合（表示上はユニットになる　データの内容としてユニット指定してくる場合とイテム経由でユニット指定の場合がある…
			// Resolves to the int-int-int overload, so the item id becomes the unit id, the count
			// becomes the unit level and fusion is 0.
			Setup(itemId, itemCount, 0, _whenSelect);
			break;
		}
	}
	
	/// <summary>
	/// Also shows the count object if it was hidden and resizes the count background to the new
	/// text length.
	/// </summary>
	public void SetCountText(string counttext)
	{
		//カウントラベルにテキストを更新（LabelValueが設定されていないアイテム用
		if( !this.countObj.activeSelf) this.countObj.SetActive(true);
		countLabel.text = counttext;
		SetCountBackSize( );
	}
	
	
	
	public void Setup(int unitId, int unitLevel, int unitFusion, System.Action<PlayerUnitModel> _whenSelect = null)
	{
		// The first constructor argument is passed as 0.
		Setup( new PlayerUnitModel( 0 , unitId, unitLevel, unitFusion),_whenSelect );
	}
	public void Setup(int unitId, int unitLevel, int unitFusion, Vector3 pos, System.Action<PlayerUnitModel> _whenSelect = null)
	{
		this.transform.localPosition = pos;
		Setup( unitId, unitLevel, unitFusion, _whenSelect);
	}

	public void Setup(int unitId, int unitLevel, int unitFusion, Transform parent, System.Action<PlayerUnitModel> _whenSelect = null)
	{
		// Reparents and resets the local position and scale, so the icon sits at the parent's
		// origin at unit scale whatever the parent's own transform.
		this.transform.parent = parent;
		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;
		Setup( unitId, unitLevel, unitFusion, _whenSelect);
	}

	public void Setup(int itemId, int itemCount, Vector3 pos, System.Action<PlayerUnitModel> _whenSelect = null)
	{
		this.transform.localPosition = pos;
		Setup(itemId, itemCount, _whenSelect);
	}

	public void Setup(int itemId, int itemCount, Transform parent, System.Action<PlayerUnitModel> _whenSelect = null)
	{
		this.transform.parent = parent;
		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;
		Setup(itemId, itemCount, _whenSelect);
	}

	public void Setup(int itemId, int itemCount, Transform parent,Vector3 pos, System.Action<PlayerUnitModel> _whenSelect = null)
	{
		this.transform.parent = parent;
		this.transform.localPosition = pos;
		this.transform.localScale = Vector3.one;
		Setup(itemId, itemCount, _whenSelect);
	}
	
	public void Setup(PlayerUnitModel _unitModel, Transform parent, Vector3 pos, System.Action<PlayerUnitModel> _whenSelect = null)
	{
		this.transform.parent = parent;
		this.transform.localPosition = pos;
		this.transform.localScale = Vector3.one;
		Setup(_unitModel, _whenSelect);
	}
	

	/// <summary>
	/// DefaultColor and GrayOut tint through the color collection (white or grey, alpha kept) and
	/// Level uses the level objects; the other options switch on their Options entry. Only
	/// CountShortage honours active; every other case ignores it.
	/// </summary>
	public void ActiveOption(CommonIconOption n, bool active = true)
	{
		switch (n)
		{
		case CommonIconOption.DefaultColor:
			colorCollection.SetColor(Color.white);
			break;
		case CommonIconOption.Rarity:
			Options[(int) n].SetActive(true);	//OptionはTk2DSpriteのオブジェクト
			if (n == CommonIconOption.Rarity)
			{
				var spr = GameObjectHelper.GetComponent<tk2dSprite>(Options[(int)n]);
				// Reads unitModel.Master, so this option needs a unit Setup beforehand.
				spr.SetSprite(ResourceHelper.GetUnitRaritySpriteNameWithIcon(unitModel.Master.rarity));
			}
			break;
		case CommonIconOption.GrayOut:
			colorCollection.SetColor(Color.grey);
			break;
		case CommonIconOption.Level:
			levelObj.SetActive(true);
			levelIconObj.SetActive(true);
			break;
		case CommonIconOption.CountShortage:
			Options[(int) n].SetActive(active);
			// The count label and the overlay text are turned to DownParamColor even when active
			// is false.
			tk2dHelper.SetColor(countLabel, Constants.Colors.DownParamColor);
			var countShottage	=	GameObjectHelper.GetComponent<TextMeshController>(Options[(int) n]);
			countShottage.Color = Constants.Colors.DownParamColor;
			break;
		default:
			// Reached by New and Lock.
			Options[(int) n].SetActive(true);
			break;
		}
	}
	
	/// <summary>
	/// Hides or shows the count, its background and the level label together; the level icon is not
	/// touched.
	/// </summary>
	public void IsShowCount(bool isShow)
	{
		countObj.SetActive(isShow);
		itemCountBackObj.SetActive(isShow);
		
		levelObj.SetActive(isShow);
	}
	
	//疑似タップイベントハンドラー フレーム、アイコンタッチ時
	public void SetTriggerEvent( bool isShort,
		                         System.Action<PlayerUnitModel> _whenIcon,
		                         System.Action<PlayerUnitModel> _whenHold)
	{
		//いずれかイベントを持っていたらコライダーを出す
		if( _whenIcon != null ||  _whenHold != null )
			this.GetComponent<Collider>().enabled = true;
		else
			this.GetComponent<Collider>().enabled = false;
		
		// Replaces both stored callbacks, so passing null clears one.
		this.whenIcon	=	_whenIcon;
		this.whenHold	=	_whenHold;
		if( isShort )
		{
			uiTouch.SetInputLockSecToShort();
		}
	}

	//疑似タップイベントハンドラー フレーム、アイコンタッチ時
	public void SetTriggerEvent( bool isShort, System.Action<int> _whenItemIcon)
	{
		if( _whenItemIcon != null )
			this.GetComponent<Collider>().enabled = true;
		else
			this.GetComponent<Collider>().enabled = false;
		
		// Only the item callback is replaced; earlier unit callbacks stay stored.
		this.whenItemIcon	=	_whenItemIcon;
		if( isShort )
		{
			uiTouch.SetInputLockSecToShort();
		}
	}

	private void TriggerIcon()
	{
		// Both callbacks are invoked, so a cell with unit and item callbacks set fires both.
		Util.Invoke(whenIcon, unitModel);
		Util.Invoke(whenItemIcon, ItemId);
	}
		
	private void TriggerHold()
	{
		Util.Invoke(whenHold, unitModel);
	}
		
	public void ScaleIn( float delay)
	{
		// Collapses the width to zero and lets iTween grow local x back to 1 over one second after
		// the delay; y and z stay at 1.
		this.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
		iTween.ScaleTo(this.gameObject,iTween.Hash(
			"islocal",true,
			"x",1,
			"time", 1.0f,
			"delay", delay
			));
	}
	
	private void SetCountBackSize()
	{
		int textLength = countLabel.text.Length;
		float textscalex = countLabel.scale.x * 0.9f;
		// Width is characters × label scale x × 0.9, clamped to 20–100; "12345" with scale x 30
		// gives 135, clamped to 100. Only the x dimension changes.
		float textWidth = Mathf.Clamp( textLength * textscalex ,20f, 100f); 
		itemCountBackSprite.dimensions = new Vector2(textWidth,itemCountBackSprite.dimensions.y);
	}
	
	public void SetSeTypeIconTrigger(Types.SeType _seType)
	{
		uiTouch.SetSeType(_seType);
	}
}

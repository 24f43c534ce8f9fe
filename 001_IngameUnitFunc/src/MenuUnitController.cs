/*
 * Shows one unit's icon, name, rarity, element, level, stats and experience in a menu slot, using
 * whichever display objects were assigned in the inspector. Awake resolves each assigned object to
 * its component and leaves the others null. Setup, SetupMaster, SetEmpty and SetUnknown each skip
 * null parts, so the same component serves layouts that show only some fields. Setup fills the
 * slot from an owned unit's current values and SetupMaster from a master record's maximum values.
 * SetEmpty and SetUnknown reset it to dashes and blanks. After Setup or SetupMaster, holding the
 * icon opens the matching detail view.
 */
using UnityEngine;

public class MenuUnitController : MonoBehaviour
{
    #region Components
    /// <summary>
    /// May already carry a UnitIconController; if it does not, Awake creates an icon and parents it
    /// under this object.
    /// </summary>
    [SerializeField]
    private GameObject unitIconObj;
    private UnitIconController unitIcon;

    #region Numbers
    [SerializeField]
    private GameObject numberTextObj;
    private TextMeshController numberText;

    [SerializeField]
    private GameObject nameTextObj;
    private TextMeshController nameText;

    [SerializeField]
    private GameObject raritySpriteObj;
    private tk2dSprite raritySprite;

    [SerializeField]
    private GameObject elementSpriteObj;
    private tk2dSprite elementSprite;

    /// <summary>
    /// Put in front of the level number by Setup and SetupMaster; for example, a prefix of "Lv."
    /// and level 12 give "Lv.12". SetEmpty and SetUnknown write the fixed text "Lv.-" instead.
    /// </summary>
    [SerializeField]
    private string lvTextPrefix = string.Empty;

    [SerializeField]
    private GameObject lvTextObj;
    private TextMeshController lvText;

    /// <summary>
    /// This accessor and the other text accessors below return null when the matching object was
    /// not assigned in the inspector.
    /// </summary>
    public TextMeshController LvText
    {
        get
        {
            return lvText;
        }
    }

    [SerializeField]
    private GameObject maxLvTextObj;
    private TextMeshController maxLvText;

    public TextMeshController MaxLvText
    {
        get
        {
            return maxLvText;
        }
    }

    [SerializeField]
    private GameObject hpTextObj;
    private TextMeshController hpText;

    public TextMeshController HpText
    {
        get
        {
            return hpText;
        }
    }

    [SerializeField]
    private GameObject atkTextObj;
    private TextMeshController atkText;

    public TextMeshController AtkText
    {
        get
        {
            return atkText;
        }
    }

    [SerializeField]
    private GameObject defTextObj;
    private TextMeshController defText;

    public TextMeshController DefText
    {
        get
        {
            return defText;
        }
    }

    [SerializeField]
    private GameObject expGaugeObj;
    private MenuGaugeController expGauge;

    [SerializeField]
    private GameObject expRemainObj;
    private TextMeshController expRemain;

    public TextMeshController ExpRemain
    {
        get
        {
            return expRemain;
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Set by Setup and cleared by SetEmpty and SetUnknown; SetupMaster leaves it as it was, so it
    /// can still hold an earlier unit.
    /// </summary>
    private PlayerUnitModel unitModel;
    public PlayerUnitModel UnitModel
    {
        get
        {
            return unitModel;
        }
    }

    /// <summary>
    /// Set only by SetupMaster and never cleared, so it can still refer to an earlier record after
    /// Setup, SetEmpty or SetUnknown.
    /// </summary>
    private UnitMasterModel unitMaster;
    public UnitMasterModel UnitMaster
    {
        get
        {
            return unitMaster;
        }
    }

    /// <summary>
    /// The getter reads the icon directly and needs unitIcon to exist. The setter updates only the
    /// icon and the rarity sprite when they are present; the other parts keep their own order.
    /// </summary>
    public int SortingOrder
    {
        get
        {
            return unitIcon.SortingOrder;
        }
        set
        {
            if (unitIcon != null)
            {
                unitIcon.SortingOrder = value;
            }

            if (raritySprite != null)
            {
                raritySprite.SortingOrder = value;
            }
        }
    }

    /// <summary>
    /// Applies the layer to the icon's whole hierarchy; it needs unitIcon to exist.
    /// </summary>
    public string SortingLayer
    {
        set
        {
            unitIcon.gameObject.SetSortingLayerRecursively(value);
        }
    }

    #region life cycle
    /// <summary>
    /// Components are resolved once here, so any display object assigned after Awake is not picked
    /// up.
    /// </summary>
    void Awake()
    {
        if (unitIconObj != null)
        {
            unitIcon = unitIconObj.GetComponent<UnitIconController>();
            // When the assigned object has no icon component, a new icon is created and placed at
            // that object's local origin.
            if (unitIcon == null)
            {
                unitIcon = UIFactory.CreateUnitIcon();
                unitIcon.gameObject.transform.parent = unitIconObj.transform;
                unitIcon.gameObject.transform.localPosition = Vector3.zero;
            }
        }
        if (numberTextObj != null)
        {
            numberText = GameObjectHelper.GetComponent<TextMeshController>(numberTextObj);
        }
        if (nameTextObj != null)
        {
            nameText = GameObjectHelper.GetComponent<TextMeshController>(nameTextObj);
        }
        if (raritySpriteObj != null)
        {
            raritySprite = GameObjectHelper.GetComponent<tk2dSprite>(raritySpriteObj);
        }
        if (elementSpriteObj != null)
        {
            elementSprite = GameObjectHelper.GetComponent<tk2dSprite>(elementSpriteObj);
        }

        if (lvTextObj != null)
        {
            lvText = GameObjectHelper.GetComponent<TextMeshController>(lvTextObj);
        }
        if (maxLvTextObj != null)
        {
            maxLvText = GameObjectHelper.GetComponent<TextMeshController>(maxLvTextObj);
        }
        // This check and the next two use Unity's object truth test, which has the same effect as
        // the null checks around them.
        if (hpTextObj)
        {
            hpText = GameObjectHelper.GetComponent<TextMeshController>(hpTextObj);
        }
        if (atkTextObj)
        {
            atkText = GameObjectHelper.GetComponent<TextMeshController>(atkTextObj);
        }
        if (defTextObj)
        {
            defText = GameObjectHelper.GetComponent<TextMeshController>(defTextObj);
        }

        if (expGaugeObj != null)
        {
            expGauge = GameObjectHelper.GetComponent<MenuGaugeController>(expGaugeObj);
        }

        if (expRemainObj != null)
        {
            expRemain = GameObjectHelper.GetComponent<TextMeshController>(expRemainObj);
        }
    }

    #endregion

    #region Extend
    public void Setup(PlayerUnitModel model)
    {
        // Stored before the parts are filled; the hold handler below captures the model argument
        // itself.
        unitModel = model;

        if (unitIcon != null)
        {
            unitIcon.SetUnit(unitModel);
            unitIcon.OnHold = () =>
            {
                // Opens this unit's detail view, passing false as the second argument.
                MonoBehaviourSubInstanceOf<MenuSceneController,MenuUIManager>.Instance.ShowUnitDetail(model, false);
            };
        }
        if (numberText != null)
        {
            // The number text is a fixed string here and is not taken from the model.
            numberText.Text = "No.9999";
        }
        if (nameText != null)
        {
            nameText.Text = unitModel.Master.Name;
        }
        if (raritySprite != null)
        {
            // Turned back on because SetEmpty and SetUnknown deactivate the rarity object.
            raritySpriteObj.SetActive(true);
            raritySprite.SetSprite(ResourceHelper.GetUnitRaritySpriteName(unitModel.Master.rarity));
        }
        if (elementSprite != null)
        {
            elementSprite.SetSprite(unitModel.Master.ElementName);
        }

        if (lvText != null)
        {
            lvText.Text = lvTextPrefix + unitModel.LvInView.ToString();
        }
        if (maxLvText != null)
        {
            maxLvText.Text = unitModel.Master.lvMax.ToString();
        }
        if (hpText != null)
        {
            hpText.Text = unitModel.HpMax.ToString();
        }
        if (atkText != null)
        {
            atkText.Text = unitModel.Atk.ToString();
        }
        if (defText != null)
        {
            defText.Text = unitModel.Dfs.ToString();
        }

        // Progress below 0.01 is raised to 0.01. For example, 0 shows as 0.01 while 0.4 passes
        // through unchanged; no upper cap is applied here.
        if (expGauge != null)
        {
            // 0表示の時は最低1%だけ表示して状態わかるようにする
            expGauge.SetValue(Mathf.Max(UnitLevelHelper.GetExpProgressOfLevel(unitModel), 0.01f));
        }

        if (expRemain != null)
        {
            expRemain.Text = UnitLevelHelper.GetExpRemain(unitModel).ToString();
        }
    }

    public void Setup(PlayerUnitModel model, int sortingOrder)
    {
        Setup(model);
        // The sorting order is applied after the fields are filled, and only to the icon and the
        // rarity sprite.
        SortingOrder = sortingOrder;
    }


    /// <summary>
    /// Shows a master record at its maximum values. The level and max-level texts both use lvMax,
    /// the stats use the max fields, the gauge is set to 0 and the remaining experience shows "-".
    /// </summary>
    public void SetupMaster(UnitMasterModel model)
    {
        unitMaster = model;

        if (unitIcon != null)
        {
            unitIcon.SetUnit(unitMaster);
            unitIcon.OnHold = () =>
            {
                // Opens the master-record detail view for the captured model instead of the
                // owned-unit view.
                MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailMaster(model);
            };
        }
        if (numberText != null)
        {
            numberText.Text = "No.9999";
        }
        if (nameText != null)
        {
            nameText.Text = unitMaster.Name;
        }
        if (raritySprite != null)
        {
            raritySpriteObj.SetActive(true);
            raritySprite.SetSprite(ResourceHelper.GetUnitRaritySpriteName(unitMaster.rarity));
        }
        if (elementSprite != null)
        {
            elementSprite.SetSprite(unitMaster.ElementName);
        }

        if (lvText != null)
        {
            lvText.Text = lvTextPrefix + unitMaster.lvMax.ToString();
        }
        if (maxLvText != null)
        {
            maxLvText.Text = unitMaster.lvMax.ToString();
        }
        if (hpText != null)
        {
            hpText.Text = unitMaster.hpMax.ToString();
        }
        if (atkText != null)
        {
            atkText.Text = unitMaster.atkMax.ToString();
        }
        if (defText != null)
        {
            defText.Text = unitMaster.dfsMax.ToString();
        }

        if (expGauge != null)
        {
            expGauge.SetValue(0f);
        }

        if (expRemain != null)
        {
            expRemain.Text = "-";
        }
    }

    /// <summary>
    /// とくに数値を出さない開放できてない場所としておく
    /// </summary>
    public void SetEmpty()
    {
        // メモリの解放
        unitModel = null;

        // Clearing OnHold keeps a held empty slot from opening the previous unit's detail view.
        if (unitIcon != null)
        {
            unitIcon.SetEmpty();
            unitIcon.OnHold = null;
        }
      
        if (numberText != null)
        {
            numberText.Text = string.Empty;
        }
        if (nameText != null)
        {
            nameText.Text = string.Empty;
        }
        if (raritySprite != null)
        {
            // Only the rarity object is hidden; the element sprite keeps whatever sprite it last
            // showed.
            raritySpriteObj.SetActive(false);
        }

        if (lvText != null)
        {
            lvText.Text = "Lv.-";
        }

        if (maxLvText != null)
        {
            maxLvText.Text = string.Empty;
        }
        if (hpText != null)
        {
            hpText.Text = "-";
        }
        if (atkText != null)
        {
            atkText.Text = "-";
        }
        if (defText != null)
        {
            defText.Text = "-";
        }

        if (expGauge != null)
        {
            expGauge.SetValue(0f);
        }

        if (expRemain != null)
        {
            expRemain.Text = "-";
        }
    }

    /// <summary>
    /// Clears the slot the same way as SetEmpty, except that the icon is put into its unknown state
    /// rather than its empty state.
    /// </summary>
    public void SetUnknown()
    {
        // メモリの解放
        unitModel = null;

        if (unitIcon != null)
        {
            unitIcon.SetUnknown();
            unitIcon.OnHold = null;
        }

        if (numberText != null)
        {
            numberText.Text = string.Empty;
        }
        if (nameText != null)
        {
            nameText.Text = string.Empty;
        }
        if (raritySprite != null)
        {
            raritySpriteObj.SetActive(false);
        }

        if (lvText != null)
        {
            lvText.Text = "Lv.-";
        }

        if (maxLvText != null)
        {
            maxLvText.Text = string.Empty;
        }
        if (hpText != null)
        {
            hpText.Text = "-";
        }
        if (atkText != null)
        {
            atkText.Text = "-";
        }
        if (defText != null)
        {
            defText.Text = "-";
        }

        if (expGauge != null)
        {
            expGauge.SetValue(0f);
        }

        if (expRemain != null)
        {
            expRemain.Text = "-";
        }
    }
    #endregion
}

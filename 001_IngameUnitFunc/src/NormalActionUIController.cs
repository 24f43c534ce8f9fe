/*
 * Fills a unit status panel with the unit's normal action: its name, its note wrapped over several
 * lines, the AP it costs for the given unit and its attack range. Awake resolves the four display
 * objects. Setup first runs the base Setup with the master record and then reads only the action's
 * first function.
 */
using UnityEngine;

public class NormalActionUIController : UnitStatusBaseController
{
    #region life cycle
    [SerializeField]
    private GameObject actionNameObj;
    private TextMeshController actionName;

    [SerializeField]
    private GameObject descriptionObj;
    private TextMeshController description;

    [SerializeField]
    private GameObject consumeApObj;
    private TextMeshController consumeAp;

    [SerializeField]
    private GameObject attackRangeObj;
    private AttackRangeController attackRange;

    void Awake()
    {
        actionName = GameObjectHelper.GetComponent<TextMeshController>(actionNameObj);
        description = GameObjectHelper.GetComponent<TextMeshController>(descriptionObj);
        consumeAp = GameObjectHelper.GetComponent<TextMeshController>(consumeApObj);
        attackRange = GameObjectHelper.GetComponent<AttackRangeController>(attackRangeObj);
    }
    #endregion

    public void Setup(UnitMasterModel masterModel, UnitActMasterModel normalAction, IUnitWithLvModel unit)
    {
        Setup(masterModel);

        // funcs must hold at least one entry; any later entries are ignored.
        var func = normalAction.funcs[0];

        actionName.Text = normalAction.name;
        description.Text = StringHelper.InsertReternForMultiLine(normalAction.note, 16);
        // The AP cost is computed from the unit passed in, so the same action can show different
        // costs for different units.
        consumeAp.Text = func.CalcNeedAp(unit).ToString();

        // NOTE: FilterがあるかないかだけでOK
        var hasEffect = func.HasFilter;
        attackRange.Setup(func.AtkRange, hasEffect);
    }
}

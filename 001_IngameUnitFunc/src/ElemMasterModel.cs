/*
 * Keeps a fixed table of six element records, built once in the static constructor and stored at
 * the index equal to each element's integer value. All lookups go through Get or GetById,
 * including the ElemExt extension and the StrongElem and WeakElem properties. StrongElemId links
 * Red to Green, Green to Purple, Purple to Blue and Blue to Red; WeakElemId runs the same
 * four-element cycle backwards. Yellow and Undef point to Undef for both.
 */
using UnityEngine;


public static class ElemExt
{
    public static ElemMasterModel GetModel(this Types.ElementType self) { return ElemMasterModel.Get(self); }
}

public class ElemMasterModel
{
    /// <summary>
    /// Sized for exactly six records; an element whose integer value is outside 0–5 cannot be
    /// stored by addModel.
    /// </summary>
    private static readonly ElemMasterModel[] models;


    public Types.ElementType Id               { get; private set; }
    public Types.ElementType StrongElemId     { get; private set; }
    public Types.ElementType WeakElemId       { get; private set; }
    /// <summary>
    /// Resolved through the table on every access rather than held as a reference, so both
    /// properties return the shared record.
    /// </summary>
    public ElemMasterModel StrongElem         { get { return StrongElemId.GetModel(); } }
    public ElemMasterModel WeakElem           { get { return WeakElemId.GetModel(); } }
    /// <summary>
    /// Indexes the localized name table by the element's integer value, so Texts.ElemNames must
    /// follow the enum's order.
    /// </summary>
    public string Name                        { get { return Texts.ElemNames[(int)Id]; } }
    public Color32 PureColor                  { get; private set; }
    public Color32 HomeColor                  { get; private set; }
    public string SpriteName                  { get { return ResourceHelper.GetElementName(Id); } }


    private ElemMasterModel(Types.ElementType _id, Types.ElementType _strongElemId, Types.ElementType _weakElemId, Color32 _pureColor, Color32 _homeColor)
    {
        Id            = _id;
        StrongElemId  = _strongElemId;
        WeakElemId    = _weakElemId;
        PureColor     = _pureColor;
        HomeColor     = _homeColor;
    }

    static ElemMasterModel()
    {
        models = new ElemMasterModel[6];
        // Stores each record at its own Id; adding two records with the same Id would let the
        // later one replace the earlier.
        System.Action<ElemMasterModel> addModel = (model) => models[(int)model.Id] = model;
        addModel(new ElemMasterModel(Types.ElementType.Undef,  Types.ElementType.Undef,  Types.ElementType.Undef,  new Color32(000, 000, 000, 255), new Color32(000, 000, 000, 255)));
        addModel(new ElemMasterModel(Types.ElementType.Red,    Types.ElementType.Green,  Types.ElementType.Blue,   new Color32(255, 000, 000, 255), new Color32(251,  24,  66, 255)));
        addModel(new ElemMasterModel(Types.ElementType.Blue,   Types.ElementType.Red,    Types.ElementType.Purple, new Color32(000, 000, 255, 255), new Color32( 24, 173, 251, 255)));
        addModel(new ElemMasterModel(Types.ElementType.Purple, Types.ElementType.Blue,   Types.ElementType.Green,  new Color32(255, 000, 255, 255), new Color32(251,  24, 194, 255)));
        addModel(new ElemMasterModel(Types.ElementType.Green,  Types.ElementType.Purple, Types.ElementType.Red,    new Color32(000, 255, 000, 255), new Color32( 24, 251,  24, 255)));
        addModel(new ElemMasterModel(Types.ElementType.Yellow, Types.ElementType.Undef,  Types.ElementType.Undef,  new Color32(255, 255, 000, 255), new Color32(251, 200,  24, 255)));
    }

    /// <summary>
    /// The second argument, models[0], is the fallback passed for an index outside the table.
    /// </summary>
    public static ElemMasterModel GetById(int elementType)
    {
        // model に Version を持たないため、キャッシュは無駄
        return models.GetOrWithAssert(elementType, models[0]);
    }

    public static ElemMasterModel Get(Types.ElementType elementType)
    {
        return GetById((int)elementType);
    }

    /// <summary>
    /// Converts an element level to a percent through the ingame_ElemLvToPercent settings table,
    /// with 0 as the fallback for a level outside it.
    /// </summary>
    public static int GetPercentByElemLv(int elemLv)
    {
        var settings = SettingManager.Instance.Settings;
        return settings.ingame_ElemLvToPercent.GetOrWithAssert(elemLv, 0);
    }
}

/*
 * Thin model classes for the map master tables, each wrapping its base model through a copy-style
 * constructor that hands an existing row to the base class. Only the pattern-constant model adds
 * behaviour: it resolves the floor table for its mapFloorVer through MasterManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MapOperation;
using Types;
using ElemTable = AttributeTable<Types.ElementType>;

public class MapFloorMasterModel :
    MapFloorMasterBaseModel
{
    public MapFloorMasterModel()
    {
    }
    
    /// <summary>
    /// Each class pairs an empty constructor with this one, which passes an existing base-model row
    /// up to the base class.
    /// </summary>
    public MapFloorMasterModel(MapFloorMasterBaseModel baseModel) : base(baseModel)
    {
    }
}


public class MapConceptMasterModel :
    MapConceptMasterBaseModel
{
    public MapConceptMasterModel()
    {
    }
    
    public MapConceptMasterModel(MapConceptMasterBaseModel baseModel) : base(baseModel)
    {
    }
}

public class MapGrowthMasterModel :
    MapGrowthMasterBaseModel
{
    public MapGrowthMasterModel()
    {
    }
    
    public MapGrowthMasterModel(MapGrowthMasterBaseModel baseModel) : base(baseModel)
    {
    }
}

public class MapItemTraderMasterModel :
    MapItemTraderMasterBaseModel
{
    public MapItemTraderMasterModel()
    {
    }
    
    public MapItemTraderMasterModel(MapItemTraderMasterBaseModel baseModel) : base(baseModel)
    {
    }
}

public class MapPatternConstantMasterModel :
    MapPatternConstantMasterBaseModel
{
    public MapPatternConstantMasterModel()
    {
    }
    
    public MapPatternConstantMasterModel(MapPatternConstantMasterBaseModel baseModel) : base(baseModel)
    {
    }
    
    /// <summary>
    /// Looked up on every access rather than stored, so it follows whatever floor tables
    /// MasterManager holds at that moment; rows are keyed by int.
    /// </summary>
    public IDictionary<int, MapFloorMasterModel> floorMaster
    {
        get { return MasterManager.Instance.MapFloorMasters[this.mapFloorVer]; }
    }
}

public class MapRareTreasureMasterModel :
    MapRareTreasureMasterBaseModel
{
    public MapRareTreasureMasterModel()
    {
    }
    
    public MapRareTreasureMasterModel(MapRareTreasureMasterBaseModel baseModel) : base(baseModel)
    {
    }
}

public class MapSectorMasterModel :
    MapSectorMasterBaseModel
{
    public MapSectorMasterModel()
    {
    }
    
    public MapSectorMasterModel(MapSectorMasterBaseModel baseModel) : base(baseModel)
    {
    }
}

public class MapTreasureMasterModel :
    MapTreasureMasterBaseModel
{
    public MapTreasureMasterModel()
    {
    }
    
    public MapTreasureMasterModel(MapTreasureMasterBaseModel baseModel) : base(baseModel)
    {
    }
}

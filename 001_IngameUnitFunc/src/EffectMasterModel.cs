using UnityEngine;

public class EffectMasterModel : EffectMasterBaseModel
{
    public EffectMasterModel() {}
    public EffectMasterModel(EffectMasterBaseModel model)
        : base(model)
    {}

    /// <summary>
    /// Effects the in-game scene plays by name; the ids are those of Defs.EffectId.
    /// </summary>
    public enum ID
    {
        /// <summary>The emote over a unit left alone.</summary>
        INGAME_EMOTE_NEGLECTED = Defs.EffectId.EmotionEx,
        INGAME_EFFECT_RESCUE_EFFECT = Defs.EffectId.Rescue,
        INGAME_TREASURE_OPEN = Defs.EffectId.TreasureOpen,
        /// <summary>The screen flash when the party leaves the dungeon.</summary>
        INGAME_EXIT_ROOM = Defs.EffectId.exit_main,
    }


    /// <summary>
    /// Loads from under the Effects folder, e.g. path "Hit" gives "Effects/Hit".
    /// </summary>
    public GameObject GetPrefab()
    {
        return GameObjectHelper.GetPrefab("Effects/" + path);
    }
}

/*
 * Exposes a unit image's placement data for each screen where the unit is drawn. Paired integer
 * fields become Vector2 offsets, and integer percentages become float scales. The color is parsed
 * from its hex string again on every read.
 */
using UnityEngine;

public class UnitImgMasterModel : UnitImgMasterBaseModel
{
	public UnitImgMasterModel() : base()
	{
		// none
	}

	public UnitImgMasterModel(UnitImgMasterBaseModel baseModel) : base(baseModel)
	{
		// none
	}

	public int ImageId { get { return imageId; } }
	public Color32 ImageColor { get { return ColorHelper.HexStringToColor32(imageColorHex); } }
	public int FootY { get { return footY; } }
	public Vector2 Offset { get { return new Vector2(offsetX, offsetY); } }
	public float Scale { get { return GetFloatScale(scale); } }
	public Vector2 HomeOffset { get { return new Vector2(homeOffsetX, homeOffsetY); } }
	public float HomeScale { get { return GetFloatScale(homeScale); } }
	public Vector2 DetailOffset { get { return new Vector2(detailOffsetX, detailOffsetY); } }
	public float DetailScale { get { return GetFloatScale(detailScale); } }
	public Vector2 CutinOffset { get { return new Vector2(cutinOffsetX, cutinOffsetY); } }
	public float CutinScale { get { return GetFloatScale(cutinScale); } }
	public Vector2 GachaOffset { get { return new Vector2(gachaOffsetX, gachaOffsetY); } }
	public float GachaScale { get { return GetFloatScale(gachaScale); } }

	/// <summary>
	/// Stored scales are percentages, and 0 means unset: 0 gives 1, 150 gives 1.5 and 75 gives
	/// 0.75.
	/// </summary>
	private static float GetFloatScale(int intScale)
	{
		return intScale == 0 ? 1f : (intScale / 100f);
	}
}

/*
 * Holds one unit image row: which standing image to use, a color as a hex string, a foot position,
 * the attack sound, and offset and scale settings for five screens: normal view, home, detail,
 * cut-in and gacha. Cut-in also has an image type. Every value except the color is an int, and
 * ImportFromBase copies all twenty-one fields.
 */
using Extensions;
using Types;

public class UnitImgMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>ユニット立ち絵番号</summary>
    public int          imageId                             = default(int);
    /// <summary>画像の色(hex 「FF00FF」みたいなやつ)</summary>
    public string       imageColorHex                       = default(string);
    /// <summary>足位置</summary>
    public int          footY                               = default(int);
    /// <summary>通常時の画像調整ｘ</summary>
    public int          offsetX                             = default(int);
    /// <summary>通常時の画像調整ｙ</summary>
    public int          offsetY                             = default(int);
    /// <summary>通常時の画像調整拡大</summary>
    public int          scale                               = default(int);
    /// <summary>攻撃サウンドID</summary>
    public int          atkSoundId                          = default(int);
    /// <summary>ＨＯＭＥの画像調整ｘ</summary>
    public int          homeOffsetX                         = default(int);
    /// <summary>ＨＯＭＥの画像調整ｙ</summary>
    public int          homeOffsetY                         = default(int);
    /// <summary>ＨＯＭＥの画像調整拡大</summary>
    public int          homeScale                           = default(int);
    /// <summary>詳細の画像調整ｘ</summary>
    public int          detailOffsetX                       = default(int);
    /// <summary>詳細の画像調整ｙ</summary>
    public int          detailOffsetY                       = default(int);
    /// <summary>詳細の画像調整拡大</summary>
    public int          detailScale                         = default(int);
    /// <summary>カットイン時の画像調整ｘ</summary>
    public int          cutinOffsetX                        = default(int);
    /// <summary>カットイン時の画像調整ｙ</summary>
    public int          cutinOffsetY                        = default(int);
    /// <summary>カットイン時の画像調整拡大</summary>
    public int          cutinScale                          = default(int);
    /// <summary>カットイン時の画像タイプ</summary>
    public int          cutinType                           = default(int);
    /// <summary>ガチャ時の画像調整ｘ</summary>
    public int          gachaOffsetX                        = default(int);
    /// <summary>ガチャ時の画像調整ｙ</summary>
    public int          gachaOffsetY                        = default(int);
    /// <summary>ガチャ時の画像調整拡大</summary>
    public int          gachaScale                          = default(int);

    public UnitImgMasterBaseModel()
    {
    }

    public UnitImgMasterBaseModel(UnitImgMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// The copy shares the color string with model and duplicates the twenty int fields.
    /// </summary>
    public virtual void ImportFromBase(UnitImgMasterBaseModel model)
    {
        id                              = model.id;
        imageId                         = model.imageId;
        // imageColorHex is copied unparsed, so a malformed value only shows up where it is read.
        imageColorHex                   = model.imageColorHex;
        footY                           = model.footY;
        // Each screen uses an x offset, a y offset and a scale, copied in that order.
        offsetX                         = model.offsetX;
        offsetY                         = model.offsetY;
        // scale, like the other four scale fields, is an int, so fractional factors cannot be
        // stored directly.
        scale                           = model.scale;
        atkSoundId                      = model.atkSoundId;
        homeOffsetX                     = model.homeOffsetX;
        homeOffsetY                     = model.homeOffsetY;
        homeScale                       = model.homeScale;
        detailOffsetX                   = model.detailOffsetX;
        detailOffsetY                   = model.detailOffsetY;
        detailScale                     = model.detailScale;
        cutinOffsetX                    = model.cutinOffsetX;
        cutinOffsetY                    = model.cutinOffsetY;
        cutinScale                      = model.cutinScale;
        // cutinType sits between the cut-in and gacha settings and is the only per-screen value
        // beyond offsets and scale.
        cutinType                       = model.cutinType;
        gachaOffsetX                    = model.gachaOffsetX;
        gachaOffsetY                    = model.gachaOffsetY;
        // A field added for a new screen must also get a line here, or copies silently keep the
        // default of 0.
        gachaScale                      = model.gachaScale;
    }
}

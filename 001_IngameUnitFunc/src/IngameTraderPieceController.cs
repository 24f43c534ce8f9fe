/*
 * Trader piece that shows a unit character on the field. Setup resolves the character image from
 * the unit image master, switches the body sprite to a motion frame from that bundle, and blocks
 * walking with AntiWalkLv 2. KillTrader takes it off the stage. Write and Read store nothing
 * beyond the base piece fields.
 */
using UnityEngine;
using UniRx;
using Extensions;

public class IngameTraderPieceController : IngamePieceController
{
    /// <summary>
    /// ユニットCHARA_IMG_ID
    /// </summary>
    public int UnitId { get; set; }

    public void Setup(int unitId)
    {
        // 親
        base.Setup();
        // 親モデル差異
        PieceTypeId = 6;
        UnitId = unitId;
        //	フィールドユニットに使われるキャラを配置
        {
            var w = IngamePieceViewController.CreatePieceView();
            BodyObj = w.gameObject;
            var bodySprite = w.bodySprite.gameObject.GetComponentWithAssert<BundleSpriteSwitcher>();

            // The image master is looked up with an assert, so an unknown UnitId is reported here
            // rather than later.
            var unitMaster = SingletonMonoBehaviour<UnitManager>.Instance.UnitImgMasters.GetOrNullWithAssert(UnitId);
            var charaImgId = unitMaster.imageId;
            var frameName = IngameUnitMotionMap.GetMotionFrameName(ResourceHelper.GetUnitStringId(charaImgId), 2, 5, 1);
            var bundleName = ResourceHelper.GetUnitCharaPrefabName(charaImgId);
            bodySprite.Switch(bundleName, frameName);
            IngameHelper.SetLayerParams(BodyObj, "Ingame", "Ingame", 35); ;
            BodyObj.transform.rotation = Quaternion.Euler(90, 0, 0);
            IngameSceneController.Instance.PutToWorld(BodyObj.transform);
        }
        // セットアップ
        {
            AntiWalkLv = 2;
        }
    }
    /// <summary>
    /// トレーダーを除去する
    /// </summary>
    public void KillTrader()
    {
        // Removes the piece from the stage and records its id among the dead pieces. It then marks
        // itself with IsNeedFree, but its body is not destroyed here.
        var scene = IngameSceneController.Instance;
        var p = this;
        // ステージ からユニットを除去
        scene.stage.RemovePiece(p);
        // 死亡者リストに加える
        scene.rule.deadPieceIds.AddIfUnexistsWithAssert(p.StagePieceId);
        // 次回の周回でステージから除去されるようにしかける
        IsNeedFree = true;
    }
    /// <summary>
    /// 書き込む
    /// </summary>
    public void Write(IngameProgress.TraderPiece baseModel)
    {
        // The trader has no fields of its own to save, so only the base piece fields are written.
        base.Write(baseModel);
    }
    public void Read(IngameProgress.TraderPiece baseModel)
    {
        base.Read(baseModel);
    }
}

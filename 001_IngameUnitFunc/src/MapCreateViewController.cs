/*
 * Plays the animated result sequence after a map is created. Setup filters and sorts the items
 * used, finds the child detail controllers and starts Routine_MapCreate. That routine runs one
 * phase coroutine at a time and blocks on a shared isNeedWait flag, which each phase's completion
 * callback clears. The phases show rank, level cap and experience, then each item's effect, then
 * the rank and level bonuses, then the icon, name and player name. It then waits for a touch,
 * shows a dialog and swaps to the map root view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MapCreateViewController : MenuViewController
{
    MapOperation.MapCreateResultModel resultModel;

    PlayerMapModel resultMap;
    PlayerMapBaseModel baseMap;
    /// <summary>
    /// Holds only items with itype 3 and funcId 1, 2 or 3, sorted by itemPriority. Each phase and
    /// the item banner read it in that order.
    /// </summary>
    ItemMasterModel[] itemMasters;

    MapBaseDetailBannerController detail;
    MapUseItemBannerController useItem;
    MapDetailCommonController mapCommon;
    MapDetailListLevelsController mapLevels;

    [SerializeField] GameObject effectMovePrefab;
    [SerializeField] GameObject effectRingPrefab;
    [SerializeField] GameObject effectCirclePrefab;

    [SerializeField] GameObject effectParent;
    /// <summary>
    /// Indexed by the int value of effectPointNames, so the array order in the scene must match the
    /// enum order.
    /// </summary>
    [SerializeField] Transform[] effectPoints;

    [SerializeField] GameObject touchScreenObj;

    [SerializeField] MapEffectBonusController BonusController;

    /// <summary>
    /// Set true before the final touch wait and cleared by TriggerTouch, which lets
    /// Routine_MapCreate continue.
    /// </summary>
    bool isWaitTouch = false;
    /// <summary>
    /// The level cap currently on screen. Routine_PhaseMaxLevelup first sets it, and each later
    /// level-cap phase reads it as the old value and then raises it.
    /// </summary>
    int lastLevelMax;

    /// <summary>
    /// Members are cast to indexes and offset by arithmetic. Item1 + i selects the item slot, and
    /// LvEnemy + i selects LvEnemy, LvTreasure or LvTrap for i = 0, 1, 2, so these runs must stay
    /// consecutive.
    /// </summary>
    enum effectPointNames
    {
        BaseLevel,
        BaseExp,
        Item1,
        item2,
        Item3,
        Rank,
        Exp,
        LvMax,
        LvEnemy,
        LvTreasure,
        LvTrap,
        NameStart,
        NameEnd,
        Level,
    }


    /// <summary>
    /// Indexed by item rarity after clamping to 0..6. Index 0 is used for circles and for moves
    /// given no rarity.
    /// </summary>
    static readonly Color[] colors = new Color[]
    {
        Color.white,
        new Color32(109,76,51,255),
        new Color32(109,76,51,255),
        Color.grey,
        Color.grey,
        Color.yellow,
        Color.yellow,
    };

    /// <summary>
    /// Indexed by funcId. funcId 1 maps to 1, 3 maps to 2 and 2 maps to 3, so sorting ascending
    /// puts rank items first, then level-cap items, then experience items. Index 0 is never read
    /// because the filter in Setup drops funcId 0.
    /// </summary>
    static readonly int[] itemPriority = new int[]
    {
        -1,
        1,3,2,
    };

    /// <summary>
    /// Hides the global UI for the whole sequence; OnDeactivated turns it back on.
    /// </summary>
    public override void OnCreate()
    {
        MenuSceneController.Instance.GlobalUIVisible = false;
    }

    public override void OnDeactivated(System.Action whenFinished)
    {
        MenuSceneController.Instance.GlobalUIVisible = true;

        base.OnDeactivated(whenFinished);
    }

    public void Setup(MapOperation.MapCreateResultModel model, PlayerMapBaseModel map, ItemMasterModel[] items)
    {
        var tmp = new List<ItemMasterModel>();
        // The filter also keeps funcId inside itemPriority's range before the sort indexes it.
        // Items of another itype, or with funcId 0 or 4, are dropped.
        items.Foreach(item =>
        {
            if (item.itype != 3)
                return;

            if (item.funcId == 3 || item.funcId == 2 || item.funcId == 1)
                tmp.Add(item);
        });
        // For example, items with funcId 2, 1, 3 end up in the order 1, 3, 2.
        tmp.Sort((x, y) => itemPriority[x.funcId] - itemPriority[y.funcId]);
        itemMasters = tmp.ToArray();

        this.resultModel = model;
        this.resultMap = model.create;
        this.baseMap = map;

        detail = gameObject.GetComponentInChildren<MapBaseDetailBannerController>();
        detail.gameObject.SetActive(false);

        useItem = gameObject.GetComponentInChildren<MapUseItemBannerController>();
        useItem.gameObject.SetActive(false);

        mapCommon = gameObject.GetComponentInChildren<MapDetailCommonController>();
        mapCommon.SetupCreatePlain(resultMap);

        mapLevels = gameObject.GetComponentInChildren<MapDetailListLevelsController>();

        // All three level rows start at 1; the two bonus phases add to them through AddLevels.
        mapLevels.SetLevels(new[] { 1, 1, 1 });

        detail.Setup(map, () => { }, false);

        // Starts only after all child controllers are found and set up, because the routine uses
        // them from its first phase.
        StartCoroutine(Routine_MapCreate());
    }

    Vector3 GetPosition(effectPointNames point)
    {
        return this.effectPoints[(int)point].position;
    }

    /// <summary>
    /// Plays a sound and spawns a move effect under the system view between two named points. The
    /// rarity picks the colour; for example, rarity 9 clamps to 6 (yellow) and a negative rarity
    /// clamps to 0 (white).
    /// </summary>
    void CreateEffectMove(effectPointNames start, effectPointNames end, Vector3? startPos = null, int rarity = 0)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3115);
        var obj = Instantiate(this.effectMovePrefab);
        obj.transform.parent = SingletonMonoBehaviour<SceneManager>.Instance.systemViewObj.transform;

        var effect = obj.GetComponent<MapEffectMoveController>();

        rarity = Mathf.Clamp(rarity, 0, colors.Length - 1);

        effect.Setup(GetPosition(start), GetPosition(end), colors[rarity]);
    }

    void CreateEffectRing()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3118);
        var obj = Instantiate(this.effectRingPrefab);
        obj.transform.parent = SingletonMonoBehaviour<SceneManager>.Instance.systemViewObj.transform;

        obj.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Returns the circle so the calling phase can Hide it when its animation ends.
    /// </summary>
    MapEffectCircleController CreateEffectCircle(effectPointNames start)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3115);
        var obj = Instantiate(this.effectCirclePrefab);
        obj.transform.parent = SingletonMonoBehaviour<SceneManager>.Instance.systemViewObj.transform;

        var effect = obj.GetComponent<MapEffectCircleController>();
        effect.Setup(GetPosition(start), colors[0]);
        return effect;
    }

    /// <summary>
    /// Shows the rank as it was before any rank item. The funcVal of each funcId 1 item is
    /// subtracted and the result floored at 1. For example, mapRank 5 with one item of funcVal 2
    /// gives 3, and with funcVal 7 it gives 1.
    /// </summary>
    IEnumerator Routine_PhaseRankup(System.Action complete)
    {
        var resultRank = resultMap.map.mapRank;
        foreach (var item in itemMasters)
        {
            switch (item.funcId)
            {
                case 1:
                    resultRank -= item.funcVal;
                    break;
            }
        }
        resultRank = Mathf.Max(resultRank, 1);

        // The bonus banner and the move from the base level appear only when a base map exists
        // with a nonzero level.
        if (baseMap != null && baseMap.mapLevel != 0)
        {
            BonusController.Setup(28);
            yield return new WaitForSeconds(2);
        }

        // Rank
        var effect = CreateEffectCircle(effectPointNames.Rank);
        yield return new WaitForSeconds(1);
        if (baseMap != null && baseMap.mapLevel != 0)
        {
            CreateEffectMove(effectPointNames.BaseLevel, effectPointNames.Rank);
            yield return new WaitForSeconds(1.5f);
        }
        mapCommon.SetCreateRank(resultRank, 1);
        yield return new WaitForSeconds(1);
        effect.Hide();

        complete();
    }

    /// <summary>
    /// Shows the level cap as it was before items. Each funcId 1 item subtracts funcVal * 5, which
    /// Routine_PhaseItemRankToMaxLevel later adds back. Each funcId 3 item subtracts the same
    /// capped amount that Routine_PhaseItemLevelMax adds.
    /// </summary>
    IEnumerator Routine_PhaseMaxLevelup(System.Action complete)
    {
        var resultLevelMax = resultMap.map.mapLevelMax;
        foreach (var item in itemMasters)
        {
            switch (item.funcId)
            {
                case 1:
                    resultLevelMax -= item.funcVal * 5;
                    break;
                case 3:
                    // For example, with mapLevelMax 30, mapLevel 25 and funcVal 10, only 5 is
                    // subtracted, so the cap cannot fall below the current level by this step.
                    resultLevelMax -= Mathf.Min((resultMap.map.mapLevelMax - resultMap.map.mapLevel), item.funcVal);
                    break;
             }
        }

        // Lv.Max
        var effect = CreateEffectCircle(effectPointNames.LvMax);
        yield return new WaitForSeconds(1);

        if (baseMap != null)
        {
            CreateEffectMove(effectPointNames.Rank, effectPointNames.LvMax);
            yield return new WaitForSeconds(1.5f);
        }

        mapCommon.SetCreateLevelMax(resultLevelMax, 0);
        yield return new WaitForSeconds(1);

        effect.Hide();

        complete();

        // Assigned right after complete(), in the same call. The waiting routine only resumes on a
        // later frame, so the next phase already sees this value.
        lastLevelMax = resultLevelMax;
    }

    /// <summary>
    /// Dereferences baseMap, so it relies on the caller's null check.
    /// </summary>
    IEnumerator Routine_PhaseExpup(System.Action complete)
    {
        var baseMapExp = baseMap.mapExp;
        if (baseMap.reincarnate > 0)
            baseMapExp = ListHelper.GetMax(SingletonMonoBehaviour<MasterManager>.Instance.GetMapGrowthPattern(baseMap.patternGrowth), grow => grow.exp);
        // Half the base experience, capped by the created map's exp. For example, base exp 900
        // gives 450, and a created mapExp of 300 caps it to 300.
        var resultExp = Mathf.Min((int)(baseMapExp * 0.5f), resultMap.map.mapExp);

        // With nothing to carry over, the whole phase is skipped and only completes.
        if (resultExp > 0)
        {
            BonusController.Setup(29);
            yield return new WaitForSeconds(2);

            // Exp
            var effect = CreateEffectCircle(effectPointNames.Exp);
            yield return new WaitForSeconds(1);
            CreateEffectMove(effectPointNames.BaseExp, effectPointNames.Exp);
            yield return new WaitForSeconds(1.5f);
            var mapFloorVersion = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(resultMap.map.mapPattern).mapFloorVer;
            mapCommon.SetCreateExp(0, resultExp, resultMap.map.mapLevelMax, resultMap.map.patternGrowth, mapFloorVersion, resultMap.map.reincarnate);
            yield return new WaitForSeconds(1);
            effect.Hide();
        }

        complete();
    }

    IEnumerator Routine_PhaseItemLevelMax(effectPointNames start, ItemMasterModel item, System.Action complete, System.Action useItem)
    {
        BonusController.Setup(32);
        yield return new WaitForSeconds(2);

        // Plays the banner action for this item after the bonus banner's two-second lead-in.
        useItem();

        // Lv.Max
        var effect = CreateEffectCircle(effectPointNames.LvMax);
        yield return new WaitForSeconds(1);
        CreateEffectMove(start, effectPointNames.LvMax, rarity: item.rarity);
        yield return new WaitForSeconds(1);
        // Adds the same capped gain that Routine_PhaseMaxLevelup removed. For example,
        // lastLevelMax 25 with mapLevelMax 30, mapLevel 25 and funcVal 10 gives 30.
        var levelMax = lastLevelMax + Mathf.Min((resultMap.map.mapLevelMax - resultMap.map.mapLevel), item.funcVal);
        mapCommon.SetCreateLevelMax(levelMax, lastLevelMax);
        lastLevelMax = levelMax;
        yield return new WaitForSeconds(1);
        effect.Hide();

        complete();
    }

    IEnumerator Routine_PhaseItemExp(effectPointNames start, ItemMasterModel item, System.Action complete, System.Action useItem)
    {
        // Uses half the base map's own mapExp, capped by the created exp, or 0 when there is no
        // base map. It is passed as the first value to SetCreateExp, with the created map's full
        // exp as the second.
        var baseMapExp = (baseMap == null) ? 0 : Mathf.Min((int)(baseMap.mapExp * 0.5f), resultMap.map.mapExp);

        BonusController.Setup(31);
        yield return new WaitForSeconds(2);

        useItem();

        // Exp
        var effect = CreateEffectCircle(effectPointNames.Exp);
        yield return new WaitForSeconds(1);
        CreateEffectMove(start, effectPointNames.Exp, rarity: item.rarity);
        yield return new WaitForSeconds(1);
        var mapFloorVersion = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(resultMap.map.mapPattern).mapFloorVer;
        mapCommon.SetCreateExp(baseMapExp, resultMap.map.mapExp, resultMap.map.mapLevelMax, resultMap.map.patternGrowth, mapFloorVersion, resultMap.map.reincarnate);
        yield return new WaitForSeconds(1);
        effect.Hide();

        complete();
    }

    IEnumerator Routine_PhaseItemRank(effectPointNames start, ItemMasterModel item, System.Action complete, System.Action useItem)
    {
        BonusController.Setup(30);
        yield return new WaitForSeconds(2);

        useItem();

        // Rank
        var effect = CreateEffectCircle(effectPointNames.Rank);
        yield return new WaitForSeconds(1);
        CreateEffectMove(start, effectPointNames.Rank, rarity: item.rarity);
        yield return new WaitForSeconds(1);
        // Passes the created rank and the rank lowered by this item's funcVal.
        mapCommon.SetCreateRank(resultMap.map.mapRank, resultMap.map.mapRank - item.funcVal);
        yield return new WaitForSeconds(1);
        effect.Hide();

        complete();
    }

    /// <summary>
    /// Follows every rank item and raises the cap by funcVal * 5, undoing that item's share of the
    /// subtraction in Routine_PhaseMaxLevelup. For example, funcVal 2 raises a cap of 20 to 30.
    /// </summary>
    IEnumerator Routine_PhaseItemRankToMaxLevel(System.Action complete, ItemMasterModel item)
    {
        // Lv.Max
        var effect = CreateEffectCircle(effectPointNames.LvMax);
        yield return new WaitForSeconds(1);
        if (baseMap != null)
        {
            CreateEffectMove(effectPointNames.Rank, effectPointNames.LvMax);
            yield return new WaitForSeconds(1.5f);
        }
        mapCommon.SetCreateLevelMax(lastLevelMax + item.funcVal * 5, lastLevelMax);
        lastLevelMax += item.funcVal * 5;
        yield return new WaitForSeconds(1);
        effect.Hide();

        complete();
    }

    IEnumerator Routine_PhaseRankBonus(System.Action complete)
    {
        var total = 0;
        // A total of zero, or an empty array, skips the banner and the effects.
        for (var i = 0; i < resultModel.ranks.Length; i++)
            total += resultModel.ranks[i];

        if (total > 0)
        {
            BonusController.Setup(33);
            yield return new WaitForSeconds(2);

            for (var i = 0; i < resultModel.ranks.Length; i++)
            {
                if (resultModel.ranks[i] > 0)
                {
                    // Entry i flies to LvEnemy + i, so entries 0, 1 and 2 go to the enemy,
                    // treasure and trap rows.
                    CreateEffectMove(effectPointNames.Rank, effectPointNames.LvEnemy + i);
                    yield return new WaitForSeconds(1.0f / 3);
                }
            }
            yield return new WaitForSeconds(1);

            // complete is handed to AddLevels, so the main routine waits until the level rows
            // finish their own animation.
            mapLevels.AddLevels(resultModel.ranks, complete);
        }
        else
        {
            complete();
        }
    }

    /// <summary>
    /// Same flow as Routine_PhaseRankBonus, but it reads resultModel.growths, starts the moves from
    /// the Level point and shows banner 34.
    /// </summary>
    IEnumerator Routine_PhaseLevelBonus(System.Action complete)
    {
        var total = 0;
        for (var i = 0; i < resultModel.growths.Length; i++)
            total += resultModel.growths[i];

        if (total > 0)
        {
            BonusController.Setup(34);
            yield return new WaitForSeconds(2);

            for (var i = 0; i < resultModel.growths.Length; i++)
            {
                if (resultModel.growths[i] > 0)
                {
                    CreateEffectMove(effectPointNames.Level, effectPointNames.LvEnemy + i);
                    yield return new WaitForSeconds(1.0f / 3);
                }           
            }
            yield return new WaitForSeconds(1);

            mapLevels.AddLevels(resultModel.growths, complete);
        }
        else
        {
            complete();
        }
    }

    /// <summary>
    /// Raises the child named Anchor to local y = 150 over one second. t is clamped, so the last
    /// frame lands exactly on 150; at 0.5 seconds, y is 75.
    /// </summary>
    IEnumerator Routine_AnchorUp(System.Action complete)
    {
        var Anchor = transform.FindChild("Anchor");

        var totalTime = 0.0f;
        var maxTime = 1.0f;

        while (totalTime < maxTime)
        {
            totalTime += Time.deltaTime;
            float t = Mathf.Min(1.0f, totalTime / maxTime);

            TransformHelper.SetLocalPositionY(Anchor, 150 * t);

            yield return null;
        }

        complete();

        yield break;
    }

    /// <summary>
    /// Each phase runs as its own coroutine, and this routine polls isNeedWait once per frame until
    /// that phase's callback clears it. This keeps the phases strictly one after another.
    /// </summary>
    IEnumerator Routine_MapCreate()
    {
        yield return new WaitForSeconds(0.1f);

        // Without a base map, the detail banner stays hidden, and the experience and ActionMap
        // steps below are skipped.
        if (baseMap != null)
        {
            this.detail.gameObject.SetActive(true);
            this.detail.SlidinMap();
            yield return new WaitForSeconds(0.5f);
        }

        var isNeedWait = true;

        // Rank
        StartCoroutine(Routine_PhaseRankup(() => { isNeedWait = false; }));
        while (isNeedWait)
            yield return null;

        isNeedWait = true;

        // Lv.Max
        StartCoroutine(Routine_PhaseMaxLevelup(() => { isNeedWait = false; }));
        while (isNeedWait)
            yield return null;


        if (baseMap != null)
        {
            // Exp
            isNeedWait = true;
            StartCoroutine(Routine_PhaseExpup(() => { isNeedWait = false; }));
            while (isNeedWait)
                yield return null;
        }

        if (baseMap != null)
        {
            detail.ActionMap();
            yield return new WaitForSeconds(1);
        }

        if (itemMasters != null && itemMasters.Length > 0)
        {
            this.useItem.gameObject.SetActive(true);
            this.useItem.SetItem(itemMasters);

            this.useItem.ActionSlideIn();
            yield return new WaitForSeconds(0.5f);

            // The lambdas capture the shared loop variable i. The routine waits for each phase to
            // finish before i increments, so ActionItem(i) still gets this item's index when it
            // fires after the banner delay.
            for (var i = 0; i < itemMasters.Length; i++)
            {
                var item = itemMasters[i];
                switch (item.funcId)
                {
                    case 3:
                        isNeedWait = true;
                        StartCoroutine(Routine_PhaseItemLevelMax((effectPointNames)(effectPointNames.Item1 + i), item, () => { isNeedWait = false; }, () => { this.useItem.ActionItem(i); }));
                        while (isNeedWait)
                            yield return null;
                        break;
                    case 2:
                        isNeedWait = true;
                        StartCoroutine(Routine_PhaseItemExp((effectPointNames)(effectPointNames.Item1 + i), item, () => { isNeedWait = false; }, () => { this.useItem.ActionItem(i); }));
                        while (isNeedWait)
                            yield return null;
                        break;
                    // A rank item runs two phases: the rank change, then its effect on the level
                    // cap.
                    case 1:
                        isNeedWait = true;
                        StartCoroutine(Routine_PhaseItemRank((effectPointNames)(effectPointNames.Item1 + i), item, () => { isNeedWait = false; }, () => { this.useItem.ActionItem(i); }));
                        while (isNeedWait)
                            yield return null;
                        isNeedWait = true;
                        StartCoroutine(Routine_PhaseItemRankToMaxLevel(() => { isNeedWait = false; }, item));
                        while (isNeedWait)
                            yield return null;
                        break;
                }
                // Pause between consecutive items.
                yield return new WaitForSeconds(1);
            }

            this.useItem.ActionScaleOut();
            yield return new WaitForSeconds(1);
        }
        // Rank
        isNeedWait = true;
        StartCoroutine(Routine_PhaseRankBonus(() => { isNeedWait = false; }));
        while (isNeedWait)
            yield return null;
        isNeedWait = true;
        StartCoroutine(Routine_PhaseLevelBonus(() => { isNeedWait = false; }));
        while (isNeedWait)
            yield return null;

        // The icon, name, ring and player name steps are timed by fixed waits, not callbacks.
        mapCommon.SetCreateMapIcon();
        yield return new WaitForSeconds(2);

        // Name
        CreateEffectMove(effectPointNames.NameStart, effectPointNames.NameEnd);
        mapCommon.SetCreateMapName();
        yield return new WaitForSeconds(2);

        CreateEffectRing();

        // PlayerName
        mapCommon.SetCreatePlayerName();
        yield return new WaitForSeconds(2);

        isNeedWait = true;
        StartCoroutine(Routine_AnchorUp(() => { isNeedWait = false; }));
        while (isNeedWait)
            yield return null;

        // 次へ
        this.isWaitTouch = true;
        this.touchScreenObj.SetActive(true);
        // Blocks until TriggerTouch clears the flag.
        while (this.isWaitTouch)
            yield return null;

        // Text
        var routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowCommonDialog(
            TextHelper.Get(17006),
            string.Format(TextHelper.Get(17007), resultMap.map.mapName)
            );
        // Steps the dialog's enumerator by hand and yields each Current, so this routine waits for
        // the dialog to close.
        while (routine.MoveNext())
            yield return routine.Current;

        // Leaves for the map root view once the dialog ends; this is the end of the sequence.
        this.navigation.SwapView(MenuFactory.CreateMapRootView);

        yield break;
    }

    /// <summary>
    /// Clears isWaitTouch so Routine_MapCreate can leave its touch wait.
    /// </summary>
    private void TriggerTouch()
    {
        isWaitTouch = false;
    }
}

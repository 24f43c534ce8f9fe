/*
 * Fills a unit's element panel: the element sprite, plus attack and defense percentages for
 * element types 1 to 4, each tinted green or red.
 */
using System;
using UnityEngine;

public class ElementUIController : UnitStatusBaseController
{
    [SerializeField]
    tk2dSprite unitElemSprite;

    [SerializeField]
    TextMeshController[] atkRevValueTexts;

    [SerializeField]
    TextMeshController[] dfsRevValueTexts;

    void Awake()
    {

    }

    public void Setup(UnitMasterModel masterModel)
    {
        base.Setup(masterModel);

        unitElemSprite.SetSprite(masterModel.ElementName);

        var atkRev = masterModel.ElemAtkDamageRevMap;
        var dfsRev = masterModel.ElemDfsDamageRevMap;

        // Element values 1 to 4 go to text slots 0 to 3, so each text array needs at least four
        // entries.
        for (int i = 0; i < 4; i++)
        {
            int elem = i + 1;
            int atk = atkRev.GetPercent((Types.ElementType)elem);
            int dfs = dfsRev.GetPercent((Types.ElementType)elem);

            // Attack is green when positive, while defense is green when negative; any other
            // nonzero value is red.
            this.atkRevValueTexts[i].Text = GetDisplayText(atk, (value) => value > 0);
            this.dfsRevValueTexts[i].Text = GetDisplayText(dfs, (value) => value < 0);
        }
    }

    string GetDisplayText(int value, Predicate<int> isAdvantage)
    {
        // A zero percentage leaves the text blank instead of showing 0%.
        if (value == 0)
        {
            return string.Empty;
        }

        string text;
        if (isAdvantage(value))
        {
            text = $"<color=#127d09>{value}%</color>";
        }
        else
        {
            text = $"<color=#c40017>{value}%</color>";
        }

        return text;
    }
}

/*
 * Shows a fixed set of high-score labels and marks a newly reached rank in red.
 */
using UnityEngine;


public class HiScoreController : MonoBehaviour
{
    #region Inspector

    /// <summary>表示するスコアごとのオブジェクト</summary>
    [SerializeField]
    GameObject[] scoreLabelObjs;
    tk2dTextMesh[] scoreLabels;

    #endregion
    Color labelColorOriginal;

    void Awake()
    {
        this.scoreLabels = new tk2dTextMesh[scoreLabelObjs.Length];
        for (int i=0; i<scoreLabels.Length; i++)
        {
            scoreLabels[i] = GameObjectHelper.GetComponent<tk2dTextMesh>(scoreLabelObjs[i]);
        }

        // The first label's color is kept as the normal color, so at least one label object is
        // required.
        labelColorOriginal = scoreLabels[0].color;
    }

    /// <summary>スコアの表示更新. newRank（0始まり）は赤色にする</summary>
    public void Setup(int[] scores, int newRank=-1)
    {
        if (scores == null)
            return;

        // scores must hold at least as many entries as there are labels. With newRank -1, every
        // label gets the normal color.
        for(int i=0; i<scoreLabels.Length; i++)
        {
            scoreLabels[i].text = string.Format("{0}", scores[i]);

            // ハイスコアの１位だったら赤色
            if (newRank == i)
                scoreLabels[i].color = Color.red;
            else
                scoreLabels[i].color = labelColorOriginal;
            scoreLabels[i].Commit();
        }
    }
}

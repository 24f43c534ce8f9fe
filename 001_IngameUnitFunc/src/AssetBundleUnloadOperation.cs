/*
 * Execute starts Resources.UnloadUnusedAssets and polls the returned AsyncOperation once per frame
 * in a coroutine until it is done, then calls Finish. GetProgress reports 0 before Execute, 1 when
 * done, and otherwise the operation's progress.
 */
#define ASSETBUNDLE_DEBUG_LOG

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleUnloadOperation : ProgressiveOperation
{
    private AsyncOperation ope;

    #region MonoBehaviour

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    #endregion

    public override void Execute()
    {
        ope = Resources.UnloadUnusedAssets();

        StartCoroutine("WaitAction");
    }

    private IEnumerator WaitAction()
    {
        while (!ope.isDone)
        {
            yield return null;
        }

        StopCoroutine("ConnectAction");
        Finish();
    }

    public override float GetProgress()
    {
        if (ope == null) return 0.0f;
        if (ope.isDone) return 1.0f;
        return ope.progress;
    }
}

/*
 * Lets code start IEnumerator routines and advance them through an explicit update call.
 */
using System.Collections;

public interface ICoroutineUpdater
{
    void StartCoroutine(IEnumerator routine);

    void UpdateCoroutine();
}

/*
 * Plays the shared OK sound whenever an item is triggered.
 */
using UnityEngine;

public class MenuUIViewController : MonoBehaviour
{
    private void TriggerItem(GameObject obj)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
    }
}

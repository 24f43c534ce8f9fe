/*
 * Destroys its GameObject once the serialized lifetime, one second by default, has counted down.
 */
using UnityEngine;

public class IngameDestroyTimer : MonoBehaviour
{
    [SerializeField]
    private float aliveSec = 1f;

    private void Update()
    {
        aliveSec -= Time.deltaTime;
        if (aliveSec <= 0f)
        {
            Destroy(gameObject);
        }
    }
}

/*
 * Scene component whose Start passes itself to the GameRuleManager singleton's Boot and exposes
 * the inspector-chosen InitialScene through a read-only property.
 */
using UnityEngine;

public class Bootstrap : MonoBehaviour
{
    [SerializeField]
    private Constants.Scene initialScene;
    public Constants.Scene InitialScene { get { return this.initialScene; } }

    void Start()
    {
        // MonoBehaviorがnewされる前（field initializerが走る前）にBootされないとFPSが辺になる。
        SingletonMonoBehaviour<GameRuleManager>.Instance.Boot(this);
    }
}

/*
 * Shows a map's level-up result. Setup hands the before and after models to the common controller,
 * whose callback runs the level growth animation and then reveals the confirm button, which starts
 * the menu scene.
 */
using UnityEngine;

public class MapLevelupDetailViewController : QuestResult.ResultViewController
{
    [SerializeField] GameObject confirmButton;

    private PlayerMapModel _before;
    private PlayerMapModel _after;
    private int[] _growth;

    private void Awake()
    {
        confirmButton.SetActive(false);
        SingletonMonoBehaviour<DebugManager>.Instance.AddPageWithSelect(gameObject, DrawDebugMenu);
    }

    public void Setup(PlayerMapModel before, PlayerMapModel after, int[] growth)
    {
        _before = before;
        _after = after;
        _growth = growth;

        gameObject.GetComponentInChildren<MapDetailCommonController>().Setup(before, after, delegate {
            gameObject.GetComponentsInChildren<MapDetailListLevelsController>(true).Foreach(ui => ui.StartGrow(growth, () => {
                confirmButton.SetActive(true);
            }));
        });
        // SetupDefault is applied straight away, whereas StartGrow runs only when the common
        // controller calls back.
        gameObject.GetComponentsInChildren<MapDetailListLevelsController>(true).Foreach(ui => ui.SetupDefault(after, growth));
    }

    private void TriggerConfirm()
    {
        SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Menu);
    }

    private void DrawDebugMenu()
    {
        if (GUILayout.Button("start level up"))
        {
            // Debug replay: after's exp becomes before's plus 10 (for example, 100 becomes 110),
            // which changes _after itself, and then Setup runs again.
            _after.map.mapExp = _before.map.mapExp + 10;
            Setup(_before, _after, _growth);
        }
    }
}

/*
 * Shows the user's level, experience progress gauge and remaining experience, re-reading each
 * value from the user manager in Start and again every frame.
 */
using UnityEngine;

public class UserExpController : MonoBehaviour
{
	[SerializeField]
	private GameObject levelLabelObj;
	private TextMeshController levelLabel;
	private ShadowTextController levelShadow;
	[SerializeField]
	private GameObject gaugeObj;
	private MenuGaugeController gauge;
	[SerializeField]
	private GameObject expRemainsObj;
	private TextMeshController expRemains;
	private void Awake()
	{
		levelLabel = GameObjectHelper.GetComponent<TextMeshController>(levelLabelObj);
        // Text and shadow both sit on the level label object and get the same string in Refresh.
        levelShadow = GameObjectHelper.GetComponent<ShadowTextController>(levelLabelObj);
		gauge = GameObjectHelper.GetComponent<MenuGaugeController>(gaugeObj);
		expRemains = GameObjectHelper.GetComponent<TextMeshController>(expRemainsObj);
	}

	// Use this for initialization
	private void Start()
	{
		Refresh();
	}

	// Update is called once per frame
	private void Update()
	{
		Refresh();
	}
	
	private void Refresh()
	{
		levelLabel.Text = SingletonMonoBehaviour<UserManager>.Instance.GetLevel().ToString();
        levelShadow.Text = SingletonMonoBehaviour<UserManager>.Instance.GetLevel().ToString();
		// Progress is floored at 0.005 so the gauge never draws empty; e.g. a progress of 0 is
		// drawn as 0.005.
		gauge.SetValue(Mathf.Max(LevelHelper.GetExpProgressOfLevel(SingletonMonoBehaviour<UserManager>.Instance.GetExp()), 0.005f));
		expRemains.Text = TextHelper.Get(10009) + SingletonMonoBehaviour<UserManager>.Instance.GetExpRemains();
	}
}

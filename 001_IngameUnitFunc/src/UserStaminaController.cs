/*
 * Shows current and maximum stamina as text and a gauge, plus a recovery countdown, re-read from
 * the user manager in Start and every frame.
 */
using UnityEngine;

public class UserStaminaController : MonoBehaviour
{
	[SerializeField]
	private GameObject labelObj;
	private TextMeshController label;
	[SerializeField]
	private GameObject gaugeObj;
	private MenuGaugeController gauge;
	[SerializeField]
	private GameObject staminaRemainsObj;
	private TextMeshController staminaRemains;
	private void Awake()
	{
		label = GameObjectHelper.GetComponent<TextMeshController>(labelObj);
		gauge = GameObjectHelper.GetComponent<MenuGaugeController>(gaugeObj);
		staminaRemains = GameObjectHelper.GetComponent<TextMeshController>(staminaRemainsObj);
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
		var now = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
		int cur_stamina = SingletonMonoBehaviour<UserManager>.Instance.User.curStamina;
		int max_stamina = SingletonMonoBehaviour<UserManager>.Instance.User.staminaMax;
		// The ratio is floored at 0.005 so the gauge keeps a sliver; e.g. 0/50 gives 0.005 and
		// 25/50 gives 0.5.
		gauge.SetValue(Mathf.Max(0.005f, (float)cur_stamina / (float)max_stamina));
		label.Text = cur_stamina + "/" + max_stamina;

		var time_left = SingletonMonoBehaviour<UserManager>.Instance.GetStaminaRecoverTimeLeft(SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst);
		// Full stamina blanks the countdown, whatever time left was computed.
		if (SingletonMonoBehaviour<UserManager>.Instance.IsStaminaFull()) {
			staminaRemains.Text = string.Empty;
		} else if (time_left.Hours <= 0 && time_left.Minutes <= 0) {
			// Under a minute only seconds show, as two digits after text 10009; e.g. 7 seconds
			// shows as 07.
			staminaRemains.Text = string.Format("{0} {1:D2}", TextHelper.Get(10009), time_left.Seconds);
		} else {
			// Otherwise hours and two-digit minutes show; e.g. 1 h 5 min shows as 残り 1:05, with
			// the seconds dropped.
			staminaRemains.Text = string.Format("残り {0}:{1:D2}", time_left.Hours, time_left.Minutes);
		}
	}
}

/*
 * Drives the in-game score HUD effects: a combo counter, a queue of score bonus popups, and a
 * counting animation for the header score. Combo counts are queued in comboCountList, and each
 * AddComboCountEffect call starts a coroutine that waits for the previous update clip, takes the
 * oldest count, styles it by size tier and may slide in a bonus-percent subtext. Bonus popups are
 * instantiated into showWaitEffectList; Update releases them one at a time into a two-slot
 * main/sub arrangement, then ends them all together after a quiet period. Setup must run first,
 * since it creates the lists and looks up the components the rest use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IngameScoreEffectController : MonoBehaviour
{
	/// <summary>
	/// Text scale for combos below 5; TextSize2 covers 5 to 9 and TextSize3 covers 10 and up, as
	/// chosen in SetTextStatusByComboCount.
	/// </summary>
	private const float TextSize1 = 40.0f;
	private const float TextSize2 = 48.0f;
	private const float TextSize3 = 62.0f;

	private IngameHudController hud;
	
	[SerializeField] private GameObject comboCountObj;
	[SerializeField] private tk2dTextMesh comboCountText;
	[SerializeField] private tk2dTextMesh comboSubText;
	
	[SerializeField] private GameObject comboUnitObj;
	private IngameColorAnimController comboCountColor;
	private IngameColorAnimController comboUnitColor;
	private Animation comboCountAnimation;
	/// <summary>
	/// Pending combo counts in arrival order; Routine_StartCombo always displays and removes index
	/// 0, not necessarily the count its own call added.
	/// </summary>
	private List<int> comboCountList;
	
	[SerializeField] private GameObject scoreBonusMainAnchor;
	[SerializeField] private GameObject scoreBonusSubAnchor;
	
	/// <summary>
	/// Bonus popups created but not yet shown; Update moves them out one at a time.
	/// </summary>
	private List<IngameScoreBonusEffectController> showWaitEffectList;
	/// <summary>
	/// Every popup already shown, kept so ResetScoreBonusEffect can end them all together.
	/// </summary>
	private List<IngameScoreBonusEffectController> endWaitEffectList;
	
	/// <summary>
	/// aliveTime counts only while no popup is waiting, waitTime counts since the last popup was
	/// shown; both are reset whenever one is shown.
	/// </summary>
	private float aliveTime;
	private float waitTime;
	
	/// <summary>
	/// Defaults, replaced in Setup only by positive setting values.
	/// </summary>
	private float aliveLimitSec = 2.3f;
	private float swapWaitSec = 1.2f;
	
	/// <summary>
	/// Showing the counter hides the subtext object and hiding it shows the subtext object; the
	/// getter reads only the counter's own active flag.
	/// </summary>
	public bool IsComboCountEffectActive
	{
		set
		{
			comboCountObj.SetActive(value);
			comboSubText.gameObject.SetActive(!value);
		}
		get
		{
			return comboCountObj.activeSelf;
		}
	}

	#region Initialize, Termination
	public void Setup(IngameHudController _hud)
	{
		comboCountColor = GameObjectHelper.GetComponentWithAssert<IngameColorAnimController>(comboCountText.gameObject);
		comboUnitColor = GameObjectHelper.GetComponentWithAssert<IngameColorAnimController>(comboUnitObj.gameObject);
		comboCountAnimation = GameObjectHelper.GetComponentWithAssert<Animation>(comboCountObj);
		comboCountList = new List<int>();
		
		showWaitEffectList = new List<IngameScoreBonusEffectController>();
		endWaitEffectList = new List<IngameScoreBonusEffectController>();

		hud = _hud;

		var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;

		if (settings.ingame_ScoreEffectLiveSec > 0.0f)
			aliveLimitSec = settings.ingame_ScoreEffectLiveSec;

		if (settings.ingame_ScoreEffectIntervalSec > 0.0f)
			swapWaitSec = settings.ingame_ScoreEffectIntervalSec;
	}

	#endregion //Initialize, Termination

    #region Combo

	/// <summary>
	/// ポーズメニュー表示用などに、エフェクトを表示しない状態でcomboCountを更新する
	/// </summary>
	public void SetComboDisplayWithoutoEffect(int comboCount)
	{
		// Counts below 1 leave the display unchanged.
		if (comboCount < 1)
			return;

		comboCountObj.SetActive(true);
		comboCountText.text = comboCount.ToString();
		SetTextStatusByComboCount(comboCount);

		// Only the unit label colour is reset here; the number colour comes from the tier set
		// above.
		comboUnitColor.Color = new Color32(255, 255, 255, 255);
	}

    /// <summary>
    /// コンボ数増える際の演出を行う際に呼び出す関数
    /// </summary>
	public void AddComboCountEffect(int comboCount, bool isSubEffect=true)
	{
		if (!IsComboCountEffectActive)
			comboCountObj.SetActive(true);

		// Each call queues its count and starts its own coroutine; the coroutines wait on the
		// update clip, so counts appear in the order they were added.
		comboCountList.Add(comboCount);
		StartCoroutine(Routine_StartCombo(isSubEffect));
	}

    /// <summary>
    /// 攻撃終了時にコンボ終了演出を行う場合に呼び出す関数
    /// </summary>
	public void ResetComboEffect()
	{
		StartCoroutine(Routine_EndCombo());
	}

	private void SetTextStatusByComboCount(int comboCount)
	{
		// Reset first so tiers below 10 never keep the right shift set for a longer number.
		comboUnitObj.transform.localPosition = Vector3.zero;

		if (comboCount >= 10)
		{
			comboCountText.scale = new Vector3(TextSize3, TextSize3, 1.0f);
			comboCountColor.Color = new Color32(255, 0, 0, 255);

			int digitCount = comboCount.ToString().Length;
			// The unit label moves 40 units right per digit beyond the first, e.g. 123 has 3
			// digits and shifts 80.
			comboUnitObj.transform.localPosition = Vector3.right * (40.0f * (digitCount - 1));
		}
		else if (comboCount >= 5)
		{
			comboCountText.scale = new Vector3(TextSize2, TextSize2, 1.0f);
			comboCountColor.Color = new Color32(255, 153, 0, 255);
		}
		else
		{
			comboCountText.scale = new Vector3(TextSize1, TextSize1, 1.0f);
			comboCountColor.Color = new Color32(255, 255, 255, 255);
		}
	}

	private IEnumerator Routine_StartCombo(bool isSubEffect = true)
	{
		if (comboCountList.Count <= 0)
			yield break;

		// Waits for a running update clip so a queued count is not shown over the one before it.
		while (comboCountAnimation.IsPlaying("combo_update_anim"))
			yield return null;

		var combo = comboCountList[0];

		comboCountText.text = combo.ToString();

		// The rate is a fraction, so multiplying by 100 gives the percentage shown; with
		// isSubEffect false it is forced to 0 and the subtext is emptied.
		var subValue = IngameScoreHelper.GetComboBonusRate(combo) * 100;

		if (!isSubEffect)
			subValue = 0;

		comboSubText.text = (subValue > 0) ? string.Format("+ {0} %", subValue) : string.Empty;

		SetTextStatusByComboCount(combo);

		comboCountList.RemoveAt(0);

		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundSE.Ingame.COMBO_UP);
		comboCountAnimation.Play("combo_update_anim");

		// Waits for any clip to finish, not only the update clip, before deciding on the subtext.
		while (comboCountAnimation.isPlaying)
			yield return null;

		// The subtext slide and the sub-start clip run only when a percentage was written.
		if (!comboSubText.text.isNullOrEmpty())
		{
			StartCoroutine(Routine_StartSubText());
			comboCountAnimation.Play("combo_sub_start");
		}
	}

	private IEnumerator Routine_StartSubText()
	{
		comboSubText.gameObject.SetActive(true);
		var startPos = comboUnitObj.transform.localPosition;
		var endPos = startPos + Vector3.right * 80.0f;

		var time = 0.0f;
		// The slide lasts a tenth of the sub-start clip's length, e.g. a 1 s clip gives 0.1 s,
		// moving 80 units right from the unit label's position.
		var endTime = comboCountAnimation["combo_sub_start"].length * 0.1f;

		while (time <= endTime)
		{
			var position = VectorHelper.Lerp(startPos, endPos, time/endTime, EasingFuncs.Linear);
			comboSubText.gameObject.transform.localPosition = position;
			time += Time.deltaTime;

			yield return null;
		}
	}

	/// <summary>
	/// Hides the counter only after the end clip finishes, then drops any counts still queued.
	/// Does nothing more if a new count replaced the end clip.
	/// </summary>
	private IEnumerator Routine_EndCombo()
	{
		comboCountAnimation.Play("combo_end_anim");

		while (comboCountAnimation.IsPlaying("combo_end_anim"))
			yield return null;

		// A clip still playing, such as an update started by a new count, or a queued count keeps
		// the counter visible.
		if (comboCountAnimation.isPlaying || comboCountList.Count > 0)
			yield break;

		IsComboCountEffectActive = false;

		comboCountList.Clear();
	}
	#endregion //Combo

	#region ScoreBonus
	/// <summary>
	/// Loads and instantiates the chain bonus prefab, sets it up with the chain count and queues
	/// it; it appears later from Update.
	/// </summary>
	public void AddChainBonusEffect(int chainCount, bool isSubValue = true)
	{
		var prefab = GameObjectHelper.GetPrefab("Prefabs/Scene/Ingame/score_chain_bonus");
		var instObj = GameObjectHelper.Instantiate(prefab);
		var controller = GameObjectHelper.GetComponentWithAssert<IngameScoreBonusEffectController>(instObj);
		controller.SetupChainEffect(chainCount, isSubValue);
		AddScoreBonusEffect(controller);
	}

	public void AddOverKillBonusEffect()
	{
		var prefab = GameObjectHelper.GetPrefab("Prefabs/Scene/Ingame/score_overkill_bonus");
		var instObj = GameObjectHelper.Instantiate(prefab);
		var controller = GameObjectHelper.GetComponentWithAssert<IngameScoreBonusEffectController>(instObj);
		controller.SetupOverKillEffect();
		AddScoreBonusEffect(controller);
	}

	/// <summary>
	/// Puts the popup on the UI layer under the main anchor at its origin, then queues it for
	/// Update.
	/// </summary>
	private void AddScoreBonusEffect(IngameScoreBonusEffectController controller)
	{
		var obj = controller.gameObject;

		IngameHelper.SetLayerParams2(obj, "IngameUI", "Default");
		obj.transform.parent = scoreBonusMainAnchor.transform;
		obj.transform.localPosition = Vector3.zero;

		showWaitEffectList.Add(controller);
	}

	/// <summary>
	/// A queued popup is released at once when neither slot holds one, otherwise once swapWaitSec
	/// has built up; with the default 1.2 s, three popups queued together appear at about 0, 1.2
	/// and 2.4 s. Once the queue is empty, shown popups all end after aliveLimitSec more, 2.3 s by
	/// default.
	/// </summary>
	private void Update()
	{
		if (showWaitEffectList.Count > 0)
		{
			// Unity's == null is also true for destroyed objects, so a slot whose popup was
			// destroyed counts as empty.
			var selfIsNull = (this.mainEffect == null && this.subEffect == null);

			waitTime += Time.deltaTime;

			if (waitTime >= swapWaitSec || selfIsNull)
			{
				var waitEffect = showWaitEffectList[0];

				ShowBonusEffectByShowState(waitEffect);
				showWaitEffectList.RemoveAt(0);

				waitTime = 0.0f;
				aliveTime = 0.0f;
			}
		}

		if (showWaitEffectList.Count <= 0) 
		{
			if (endWaitEffectList.Count > 0)
			{
				aliveTime += Time.deltaTime;

				if (aliveTime >= aliveLimitSec)
					ResetScoreBonusEffect();
			}
		}
	}

	/// <summary>
	/// mainEffect is the newest shown popup at the main anchor; subEffect is the one before it,
	/// moved to the sub anchor.
	/// </summary>
	IngameScoreBonusEffectController mainEffect, subEffect;

	/// <summary>
	/// The slot flags are read once before any change, so at most one branch runs even though the
	/// middle branch fills subEffect. With both slots full, the old sub is ended, the main slides
	/// to the sub anchor and the new popup becomes main. Every popup passed in is recorded for the
	/// final reset.
	/// </summary>
	private void ShowBonusEffectByShowState(IngameScoreBonusEffectController effect)
	{
		if (effect == null)
			return;

		var mainHasValue = (this.mainEffect != null);
		var subHasValue = (this.subEffect != null);

		if (!mainHasValue && !subHasValue)
		{
			effect.IsEffectActive = true;
			effect.PlayEffect(IngameScoreBonusEffectController.EffectState.Start);
			mainEffect = effect;
		}
			
		if (mainHasValue && !subHasValue)
		{
			mainEffect.PlayEffect(IngameScoreBonusEffectController.EffectState.EndStandby);
			StartCoroutine(Routine_ScoreBonusToSub(mainEffect.gameObject));

			effect.IsEffectActive = true;
			effect.PlayEffect(IngameScoreBonusEffectController.EffectState.Start);
			subEffect = mainEffect;
			mainEffect = effect;
		}
			
		if (mainHasValue)
		{
			if (subHasValue)
			{
				subEffect.PlayEffect(IngameScoreBonusEffectController.EffectState.End);

				mainEffect.PlayEffect(IngameScoreBonusEffectController.EffectState.EndStandby);
				StartCoroutine(Routine_ScoreBonusToSub(mainEffect.gameObject));

				effect.IsEffectActive = true;
				effect.PlayEffect(IngameScoreBonusEffectController.EffectState.Start);
				subEffect = mainEffect;
				mainEffect = effect;
			}
		}

		endWaitEffectList.Add(effect);
	}

	/// <summary>
	/// Ends each recorded popup that still exists, then empties both slots and both lists, so the
	/// next popup starts in the main slot.
	/// </summary>
	private void ResetScoreBonusEffect()
	{
		aliveTime = 0.0f;

		foreach (var effect in endWaitEffectList)
		{
			if (effect != null)
				effect.PlayEffect(IngameScoreBonusEffectController.EffectState.End);
		}

		mainEffect = null;
		subEffect = null;

		showWaitEffectList.Clear();
		endWaitEffectList.Clear();
	}

	private IEnumerator Routine_ScoreBonusToSub(GameObject effectObj)
	{
		var endTime = 0.2f;
		var time = 0.0f;
		
		// Reparenting comes first so the start position is read in the sub anchor's space; the
		// popup then slides to that anchor's origin over 0.2 s in fixed-time steps.
		effectObj.transform.parent = scoreBonusSubAnchor.transform;
		
		var startPos = effectObj.transform.localPosition;
		var endPos = Vector3.zero;
		
		while (time <= endTime)
		{
			var position = VectorHelper.Lerp(startPos, endPos, time/endTime, EasingFuncs.Linear);
			effectObj.transform.localPosition = position;
			time += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
	}
	#endregion //ScoreBonus

	public void AddHeaderScoreEffect(int after)
	{
		// Starts from the value currently displayed, which may be mid-count from an earlier call.
		int before = hud.GotScoreCount.Value;

		StartCoroutine(Routine_AddScore(before, after));
	}

	/// <summary>
	/// score never changes, so each frame shows before + (after - before) * factor; e.g. counting
	/// 100 to 300 shows 200 at 0.5 s. The final assignment sets after once the second has passed.
	/// </summary>
	private IEnumerator Routine_AddScore(int before, int after)
	{
		float time = 0;
		float endTime = 1;
		int score = before;

		while (time < endTime)
		{
			time += Time.deltaTime;
			float factor = Mathf.Min(1, time / endTime);
			int value = (int)((after - score) * factor + score);

			hud.GotScoreCount.Value = value;

			yield return null;
		}
		
		hud.GotScoreCount.Value = after;
	}
}

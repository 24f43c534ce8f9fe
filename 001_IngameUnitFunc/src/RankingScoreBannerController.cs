using System;
using UnityEngine;

/// <summary>
/// One row of a ranking list: rank, the player's leader icon, name, level, sub name and score
/// (with the ranking's score label). Ranks 1 to 3 show their medal instead of the number. When the
/// ranking has details (a deck or a map) a tap on the row opens them.
/// </summary>
public class RankingScoreBannerController : MonoBehaviour
{
	private const int MedalRankMax = 3;

	[SerializeField]
	private GameObject rankTextObj;
	[SerializeField]
	private GameObject[] medalObjs;
	[SerializeField]
	private PrefabInPrefab leaderIconPrefab;
	[SerializeField]
	private GameObject nameTextObj;
	[SerializeField]
	private GameObject levelTextObj;
	[SerializeField]
	private GameObject subNameTextObj;
	[SerializeField]
	private GameObject scoreTextObj;

	private RankingOperation.RankingScore record;
	private Action<RankingOperation.RankingScore> whenSelect;

	public void Setup(int rank, int rankingId, RankingOperation.RankingScore _record, Action<RankingOperation.RankingScore> _whenSelect)
	{
		record = _record;
		whenSelect = _whenSelect;
		var master = SingletonMonoBehaviour<MasterManager>.Instance.GetRankingMaster(rankingId);

		bool isMedal = rank <= MedalRankMax;
		AnyTextMeshController.GetOrAddComponent(rankTextObj).Text = isMedal ? string.Empty : rank.ToString();
		if (medalObjs != null)
		{
			for (int i = 0; i < medalObjs.Length; i++)
			{
				medalObjs[i].SetActive(rank == i + 1);
			}
		}

		var player = record.player;
		if (player != null)
		{
			if (leaderIconPrefab != null)
			{
				leaderIconPrefab.GetComponentFromChild<CommonIconController>().Setup(player.leaderUnitId, player.leaderLv, 0);
			}
			AnyTextMeshController.GetOrAddComponent(nameTextObj).Text = player.playerName;
			AnyTextMeshController.GetOrAddComponent(levelTextObj).Text = "LV." + player.playerLv;
			if (subNameTextObj != null)
			{
				subNameTextObj.SetActive(!string.IsNullOrEmpty(player.subName));
				AnyTextMeshController.GetOrAddComponent(subNameTextObj).Text = player.subName ?? string.Empty;
			}
		}
		AnyTextMeshController.GetOrAddComponent(scoreTextObj).Text = master.GetScorePrefix() + " " + record.score + master.unitName;

		var touch = gameObject.GetComponentInChildren<UITouchController>(true);
		if (touch != null)
		{
			touch.enabled = whenSelect != null;
			touch.onClick -= OnTouch;
			touch.onClick += OnTouch;
		}
	}

	private void OnTouch()
	{
		if (whenSelect != null)
		{
			whenSelect(record);
		}
	}

	/// <summary>
	/// Plays the row's animation from the start again (used when the screen comes back).
	/// </summary>
	public void AnimationRestart()
	{
		var anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim.Stop();
			anim.Play();
		}
	}
}

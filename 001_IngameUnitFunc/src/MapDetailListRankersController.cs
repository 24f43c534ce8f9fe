/*
 * Shows a map's ranker names and comma-formatted scores in fixed text slots, and re-requests the
 * map from the server when the refresh button is clicked. The refresh response goes back through
 * Setup, so the display and the user's cached map stay in step.
 */
using UnityEngine;
using System;
using UniRx;

public class MapDetailListRankersController : MonoBehaviour
{
	[SerializeField]
	TextMesh[] rankerNames;

	[SerializeField]
	TextMesh[] rankerScores;

	[SerializeField]
	GameObject refleshBtnObj;

	private PlayerMapModel playerMap;

	#region Setup
	void Awake()
	{
		var refleshBtnCtrl = GameObjectHelper.GetComponentWithAssert<UITouchController>(refleshBtnObj);
		refleshBtnCtrl.SetInputLockSecToShort();
		refleshBtnCtrl.onClick += OnClickRefleshBtn;
	}

	public void Setup(PlayerMapModel model)
	{
		this.playerMap = model;

		// Resetting first means slots past the returned ranker count show "-" instead of an
		// earlier map's values.
		rankerNames.Foreach(mesh => mesh.text = "-");
		rankerScores.Foreach(mesh => mesh.text = "-");

		if (model.param.rankers == null)
		{
			return;
		}

		for (int i = 0; i < model.param.rankers.Length; i++)
		{
			var ranker = model.param.rankers[i];
			rankerNames[i].text = ranker.name;
			rankerScores[i].text = StringHelper.Commalize(ranker.score);
		}
	}
	#endregion
	void OnClickRefleshBtn()
	{
		WWWHelper.RequestMapGet(playerMap.map.id).Subscribe(
			afterPlayerMap =>
			{
				this.Setup(afterPlayerMap);

				var oldPlayerMap = UserManager.Instance.User.GetPlayerMap(afterPlayerMap.map.id);
				// Only a map the user already has cached is replaced; a map with no cached entry
				// is not added.
				if (oldPlayerMap != null)
				{
					UserManager.Instance.User.SetPlayerMap(afterPlayerMap);
				}
			},
			GameRuleManager.Instance.CatchForReboot);// End of Subscribe
	}
}

/*
 * Lays out one result section of unit icons in a four-column grid, attaches a name toast and an
 * optional detail view to each icon, and grows its background to fit the rows. SetParam starts the
 * section at the incoming offset and adds its own height to it, so sections filled one after
 * another stack downward. ScaleIn then grows the section from zero to full size after a delay.
 */
using Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace QuestResult
{
	/// <summary>
	/// キャラクターのドロップ情報を表示するモジュールの親<br />
	/// 位置合わせや魔王の名前表示を担当
	/// </summary>
	public class DropUnitController : MonoBehaviour
	{
		/// <summary>
		/// ドロップデータの一境界サイズ
		/// </summary>
		const int GroupSize = 190;

		/// <summary>
		/// キャラクターのドロップ情報の横サイズ
		/// </summary>
		const int IconWSize = 150;

		/// <summary>
		/// キャラクターのドロップ情報の縦サイズ
		/// </summary>
		const int IconHSize = 125;

		/// <summary>
		/// ドロップデータの表示オブジェクト
		/// </summary>
		[SerializeField]
		GameObject Content;

		/// <summary>
		/// ドロップデータなどの背景
		/// </summary>
		[SerializeField]
		GameObject BackgroundObj;

		/// <summary>
		/// 魔王の名前表示オブジェクト
		/// </summary>
		[SerializeField]
		GameObject NameToastObj;

		/// <summary>
		/// 魔王の名前表示UI
		/// </summary>
		UINameToast NameToast;

		/// <summary>
		/// 拡大縮小の起点オブジェクト
		/// </summary>
		[SerializeField]
		GameObject Anchor;

		/// <summary>
		/// 画面に表示するパラメータを設定する
		/// </summary>
		/// <param name="units">リザルトに表示するキャラクターの一覧</param>
		public void SetParam(IList<PlayerUnitBaseModel> units, bool isDropResult, ref int offset)
		{
			// The section is placed at minus the running offset, so it starts below whatever
			// earlier sections have already used.
			TransformHelper.SetLocalPositionY(transform, -offset);
			GameObjectHelper.GetComponent<UINameToast>(NameToastObj, out NameToast);
			NameToastObj.SetActive(false);

			int left = 0;
			int height = 0;

			foreach (var unit in units)
			{
				var has = SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitStats(unit.unitId) == Types.UnitStats.Owned;

				var icon = UIFactory.CreateCommonIcon();
				// Each column moves 150 to the right and each row moves 125 down; the fifth unit,
				// for example, lands at (0, -125).
				Vector3 pos = new Vector3(left * IconWSize, -height * IconHSize, 0);
				icon.Setup(new PlayerUnitModel(unit), Content.transform, pos);
				if (isDropResult)
				{
					icon.SetTriggerEvent(
						true,
						model =>
						{
							// The toast is turned off and on again so that a second tap restarts
							// it at the icon just tapped.
							NameToastObj.SetActive(false);
							NameToastObj.SetActive(true);
							NameToast.SetName(pos, model.Master.name);
						},
						WhenPush);
				}
				else
				{
					icon.SetTriggerEvent(
						true,
						model =>
						{
							NameToastObj.SetActive(false);
							NameToastObj.SetActive(true);
							NameToast.SetName(pos, model.Master.name);
						},
						null);
				}

				icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
				icon.ActiveOption(CommonIconController.CommonIconOption.Level, true);
				if (has == false)
				{
					if (isDropResult)
					{
						icon.ActiveOption(CommonIconController.CommonIconOption.New, true);
					}
				}

				icon.SetLayer(6, "Menu");

				if (++left >= 4)
				{
					left = 0;
					height++;
				}
			}

			// Owned status is written in a separate pass after all icons are built. Every New
			// badge therefore reflects ownership before this result, even for a unit id that
			// appears twice in the list.
			foreach (var unit in units)
			{
				var has = SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitStats(unit.unitId) == Types.UnitStats.Owned;
				if (has == false)
				{
					if (isDropResult)
					{
						SingletonMonoBehaviour<UserManager>.Instance.User.SetUnitStats(unit.unitId, Types.UnitStats.Owned);
					}
				}
			}

			// A wrap on the last unit opened an empty row, and removing it leaves height as the
			// number of rows beyond the first. Four units end at left 0, height 1 and drop to 0;
			// five units keep height 1.
			if (left == 0 && height != 0)
				height--;

			tk2dSlicedSprite bg;
			GameObjectHelper.GetComponent<tk2dSlicedSprite>(BackgroundObj, out bg);
			bg.dimensions += new Vector2(0, height * IconHSize);

			// Five units add 190 + 125 = 315, and an empty list still adds 190.
			offset += GroupSize + (height * IconHSize);
		}

		void WhenPush(PlayerUnitModel model)
		{
			UIFactory.UIMenu.ShowUnitDetail(SingletonMonoBehaviour<SceneManager>.Instance.uiRoot, model, () => { }).FavStateCustom(false, false);
		}

		public void ScaleIn(float delay, Action complete)
		{
			StartCoroutine(Routine_ScaleIn(delay, complete));
		}

		IEnumerator Routine_ScaleIn(float delay, Action complete)
		{
			Anchor.transform.localScale = Vector3.zero;

			yield return new WaitForSeconds(delay);

			// サイズ展開
			float totalTime = 0f;
			float maxTime = 0.2f;
			while (totalTime < maxTime)
			{
				totalTime += Time.deltaTime;
				// The scale is clamped to 1 so the last frame cannot overshoot. With 0.05-second
				// frames it steps through 0.25, 0.5, 0.75 and 1, and then complete runs.
				float scale = Mathf.Min(1f, totalTime / maxTime);

				Anchor.transform.localScale = new Vector3(scale, scale, 1f);

				yield return null;
			}
			complete();
		}
	}
}

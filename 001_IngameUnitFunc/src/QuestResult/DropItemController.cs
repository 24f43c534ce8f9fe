using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuestResult
{
	/// <summary>
	/// The items won, as one group of the drop summary: the quest's items, then the helper's bonus
	/// item and the rescue reward when there are any, four icons a row.
	/// </summary>
	public class DropItemController : MonoBehaviour
	{
		const int GroupSize = 190;
		const int IconWSize = 150;
		const int IconHSize = 125;
		const int Columns = 4;

		[SerializeField]
		GameObject Content;

		[SerializeField]
		GameObject BackgroundObj;

		[SerializeField]
		GameObject Anchor;

		public void SetParam(IList<ItemModel> items, ItemModel loginItem, ItemModel rescueItem, ref int offset)
		{
			TransformHelper.SetLocalPositionY(transform, -offset);

			var all = new List<ItemModel>(items);
			if (loginItem != null)
			{
				all.Add(loginItem);
			}
			if (rescueItem != null)
			{
				all.Add(rescueItem);
			}

			for (int i = 0; i < all.Count; i++)
			{
				var icon = UIFactory.CreateCommonIcon();
				icon.Setup(all[i].itemId, all[i].getTotal);
				icon.transform.parent = Content.transform;
				icon.transform.localPosition = new Vector3((i % Columns) * IconWSize, -(i / Columns) * IconHSize, 0);
				icon.SetLayer(6, "Menu");
			}

			// Rows below the first widen the background and the group.
			int extraRows = Mathf.Max(0, (all.Count + Columns - 1) / Columns - 1);
			if (BackgroundObj != null)
			{
				var bg = GameObjectHelper.GetComponent<tk2dSlicedSprite>(BackgroundObj);
				bg.dimensions += new Vector2(0, extraRows * IconHSize);
			}
			offset += GroupSize + extraRows * IconHSize;
		}

		public void ScaleIn(float delay, Action complete)
		{
			GameObjectHelper.GetOrAddComponent<ScaleController>(Anchor).StartScaleIn(Vector3.zero, 0.2f, complete, delay);
		}
	}
}

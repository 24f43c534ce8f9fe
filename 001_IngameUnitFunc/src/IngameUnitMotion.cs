/*
 * Holds one animation item per facing direction and picks one by splitting the horizontal circle
 * into equal sectors, sector 0 centred on +Z, with indices rising toward +X.
 */
using System.Collections.Generic;
using UnityEngine;


public class IngameUnitMotion
{
	private static IngameUnitMotion empty;

	public IngameUnitMotionItem[] motionItems;

	public IngameUnitMotion()
	{
	}

	/// <summary>
	/// Reads flat triples of name, horizontal-flip int and vertical-flip int; the flags must be
	/// boxed ints for the unboxing casts.
	/// </summary>
	public static IngameUnitMotion Create(object[] data)
	{
		IngameUnitMotion motion = new IngameUnitMotion();
		List<IngameUnitMotionItem> list = new List<IngameUnitMotionItem>();
		for (int i = 0, imax = data.Length; i < imax; i += 3) {
			IngameUnitMotionItem item = new IngameUnitMotionItem();
			item.animName = (string)data[i + 0];
			item.flipH = ((int)data[i + 1] != 0);
			item.flipV = ((int)data[i + 2] != 0);
			list.Add(item);
		}
		motion.motionItems = list.ToArray();
		return motion;
	}

	/// <summary>
	/// With 8 items, sectors are 45 degrees wide and shifted by 22: a back direction gives yaw 180,
	/// (180+22)%360 = 202, and 202/45 = 4.
	/// </summary>
	public static int GetMotionItemIndex(int motionItemCount, Vector3 dir)
	{
		dir.y = 0f;
		if (dir == Vector3.zero) {
			dir = Vector3.back;
		}
		Quaternion dirRotation = Quaternion.LookRotation(dir, Vector3.up);
		int degY = (int)dirRotation.eulerAngles.y;
		int dirAreaW = 360 / motionItemCount;
		int dirAreaStartDeg = (degY + dirAreaW / 2) % 360;
		int dirId = dirAreaStartDeg / dirAreaW;
		return dirId;
	}

	public static IngameUnitMotion CreateEmptyByDirCount(int dirCount)
	{
		IngameUnitMotion motion = new IngameUnitMotion();
		motion.motionItems = new IngameUnitMotionItem[dirCount];
		for (int i = 0; i < dirCount; i++) {
			motion.motionItems[i] = IngameUnitMotionItem.Empty;
		}
		return motion;
	}

	/// <summary>
	/// Lazily built and shared by every caller.
	/// </summary>
	public static IngameUnitMotion Empty {
		get{
			if (empty == null) {
				empty = CreateEmptyByDirCount(8);
			}
			return empty;
		}
	}

	public IngameUnitMotionItem GetMotionItemByDir(Vector3 dir)
	{
		int dirId = GetMotionItemIndex(motionItems.Length, dir);
		var item = motionItems[dirId];
		return item;
	}
}

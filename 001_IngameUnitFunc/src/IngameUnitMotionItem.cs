/*
 * Describes one directional animation: frame sprite names, mirror flags, seconds per frame and a
 * one-shot flag, plus a shared Empty item that has no frames.
 */
using UnityEngine;


public class IngameUnitMotionItem
{
	public string animName;
	public string[] spritesNames;
	public bool flipH;
	public bool flipV;
	public float frameSec;
	public bool isOneShot;
	public static readonly IngameUnitMotionItem Empty;


	public IngameUnitMotionItem()
	{
	}

	static IngameUnitMotionItem()
	{
		IngameUnitMotionItem.Empty = new IngameUnitMotionItem();
		IngameUnitMotionItem.Empty.spritesNames = new string[0];
		IngameUnitMotionItem.Empty.animName = string.Empty;
	}

	public bool IsEmpty {
		get {
			return this.spritesNames.Length <= 0;
		}
	}

	/// <summary>
	/// flipH makes x -1 and flipV makes y -1, mirroring the sprite by scale.
	/// </summary>
	public Vector3 SpriteScale {
		get {
			return new Vector3((!this.flipH) ? 1 : -1, (float)((!this.flipV) ? 1 : -1), 1f);
		}
	}

	/// <summary>
	/// Shallow copy: the clone shares the spritesNames array with its source.
	/// </summary>
	public IngameUnitMotionItem Clone()
	{
		IngameUnitMotionItem item = new IngameUnitMotionItem();
		item.animName = this.animName;
		item.spritesNames = this.spritesNames;
		item.flipH = this.flipH;
		item.flipV = this.flipV;
		item.frameSec = this.frameSec;
		item.isOneShot = this.isOneShot;
		return item;
	}

	public IngameUnitMotionItem Fliped(bool _flipH, bool _flipV)
	{
		IngameUnitMotionItem item = this.Clone();
		item.flipH = _flipH;
		item.flipV = _flipV;
		return item;
	}

}

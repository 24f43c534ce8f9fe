/*
 * Steps a tk2dSprite through the frames of one motion item. Setup supplies the sprite, Play
 * chooses the item, and Update, called once per frame, advances by elapsed time. Looping items
 * wrap to frame 0, while one-shot items stop on the last frame once a loop is counted.
 */
using UnityEngine;


public class IngameUnitMotionPlayer
{
	private int frameIndex;

	private int loopCount;

	private float elapsedSec;

	public IngameUnitMotionPlayer()
	{
	}

	public IngameUnitMotionItem MotionItem {
		get;
		set;
	}

	/// <summary>
	/// Setting the value clamps it to the current item's frame range and shows that frame at once.
	/// </summary>
	public int FrameIndex {
		get{
			return this.frameIndex;
		}
		set{
			this.frameIndex = Mathf.Clamp(value, 0, LastFrameIndex);
			this.RefleshFrame();
		}
	}

	private tk2dSprite Sprite {
		get;
		set;
	}

	public void Setup(tk2dSprite sprite)
	{
		this.Sprite = sprite;
	}

	/// <summary>
	/// At most one frame advances per call, and the check runs before deltaTime is added, so a
	/// frame moves on the call after the accumulated time reaches frameSec.
	/// </summary>
	public void Update()
	{
		if (this.MotionItem == null) {
			return;
		}
		if (this.MotionItem.isOneShot && this.IsOneLooped) {
			return;
		}
		if (this.elapsedSec >= this.MotionItem.frameSec) {
			this.elapsedSec -= this.MotionItem.frameSec;
			this.frameIndex++;
			if (this.frameIndex > LastFrameIndex) {
				this.loopCount++;
				if (this.MotionItem.isOneShot) {
					this.frameIndex = LastFrameIndex;
				}
				else {
					this.frameIndex = 0;
				}
			}
			this.RefleshFrame();
		}
		this.elapsedSec += Time.deltaTime;
	}

	public int LastFrameIndex {
		get {
			return (this.MotionItem == null) ? -1 : (this.MotionItem.spritesNames.Length - 1);
		}
	}

	public void RefleshFrame()
	{
		if (this.MotionItem == null || this.MotionItem.IsEmpty) {
			return;
		}
		string name = this.MotionItem.spritesNames[this.frameIndex];
		this.Sprite.SetSprite(name);
	}

	public bool IsOneLooped {
		get {
			return this.loopCount > 0;
		}
	}

	/// <summary>
	/// loopCount is always cleared; with isResetFrame false, the frame index and elapsed time carry
	/// over to the new item.
	/// </summary>
	public void Play(IngameUnitMotionItem _motionItem, bool isResetFrame)
	{
		this.MotionItem = _motionItem;
		this.loopCount = 0;
		if (isResetFrame) {
			this.elapsedSec = 0f;
			this.frameIndex = 0;
		}
		this.RefleshFrame();
	}

	public void ResetMotion()
	{
		this.loopCount = 0;
		this.elapsedSec = 0f;
		this.frameIndex = 0;
		this.RefleshFrame();
	}
}

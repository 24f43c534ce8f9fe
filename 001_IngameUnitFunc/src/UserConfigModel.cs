/*
 * Player settings with range-checked accessors. Volumes are stored as integer percents: SetVolume
 * truncates, so 0.555 becomes 55, and GetVolume turns 55 back into 0.55. Speed, move and rotate
 * types fall back to a default whenever the stored value is out of range, which also covers a
 * freshly constructed instance with every field at 0.
 */
using UnityEngine.SocialPlatforms;

public class UserConfigModel
{
	public int bgmVolumePercent;
	public int seVolumePercent;

	public int speedType;
	public int moveControlType;
	public bool isNearEnemyFocus;
	public int rotateControlType;

	public UserConfigModel() { }

	public void SetVolume(int soundChannel, float newVolume)
	{
		// An unknown channel leaves both volumes unchanged.
		switch (soundChannel)
		{
			case SoundManager.ChannelId.Bgm:
				this.bgmVolumePercent = (int)(newVolume * 100);
				break;
			case SoundManager.ChannelId.Se:
				this.seVolumePercent = (int)(newVolume * 100);
				break;
		}
	}

	public float GetVolume(int soundChannel)
	{
		switch (soundChannel)
		{
			case SoundManager.ChannelId.Bgm:
				return this.bgmVolumePercent / 100f;
			case SoundManager.ChannelId.Se:
				return this.seVolumePercent / 100f;
			default:
				return 0f;
		}
	}

	public void SwitchNextSpeedType()
	{
		var minType = 1;
		var maxType = 3;
		// The next value is passed through RotationInRange to keep the speed type within 1 to 3.
		this.speedType = MathHelper.RotationInRange(
			this.speedType + 1, minType, maxType);
	}

	public int GetSpeedType()
	{
		// An out-of-range value, such as the initial 0, is reported as 2 but is not stored.
		if ( ! MathHelper.IsInRange(this.speedType, 1, 3))
		{
			// 2: 通常
			return 2;
		}

		return this.speedType;
	}

	public void SetMoveType(int type)
	{
		switch (type)
		{
			case Defs.IngameMoveControlType.MoveToTapGridType:
			case Defs.IngameMoveControlType.MoveToSwipeDirType:
				this.moveControlType = type;
				break;
			default:
				this.moveControlType = Defs.IngameMoveControlType.MoveToSwipeDirType;
				break;
		}
	}

	public void SwitchMoveType()
	{
		// Any value other than tap, invalid ones included, switches to tap.
		this.moveControlType = (
			this.moveControlType == Defs.IngameMoveControlType.MoveToTapGridType)
			? Defs.IngameMoveControlType.MoveToSwipeDirType
			: Defs.IngameMoveControlType.MoveToTapGridType;
	}

	public int GetMoveType()
	{
		// Unlike GetRotateType, this fallback is only returned and never written back.
		if (this.moveControlType != Defs.IngameMoveControlType.MoveToTapGridType &&
			this.moveControlType != Defs.IngameMoveControlType.MoveToSwipeDirType)
		{
			return Defs.IngameMoveControlType.MoveToSwipeDirType;
		}
		return this.moveControlType;
	}

	public int GetRotateType()
	{
		if (this.rotateControlType != Defs.IngameRotateControlType.TapRotateType &&
			this.rotateControlType != Defs.IngameRotateControlType.SwipeRotateType)
		{
			// The fallback is stored through SetRotateType, so the getter can change the object.
			this.SetRotateType(Defs.IngameRotateControlType.SwipeRotateType);
		}
		return this.rotateControlType;
	}

	public void SetRotateType(int type)
	{
		switch (type)
		{
			case Defs.IngameRotateControlType.TapRotateType:
			case Defs.IngameRotateControlType.SwipeRotateType:
				this.rotateControlType = type;
				break;
			default:
				this.rotateControlType = Defs.IngameRotateControlType.SwipeRotateType;
				break;
		}
	}
}

using UnityEngine;

/// <summary>
/// The HUD's resting view, shown while the player chooses a move: the unit panels, and the
/// attack, minimap, speed and move-type buttons. The HUD pushes it on its navigation and sets hud
/// and calls Setup once it is active.
/// </summary>
public class IngameUINeutralMenuController : MenuViewController
{
	[SerializeField]
	public IngameUIUnitGroupController uiUnitGroup;

	[SerializeField]
	UITouchController attackBtn;
	[SerializeField]
	UITouchController minimapBtn;
	[SerializeField]
	UITouchController speedBtn;
	[SerializeField]
	UITouchController moveTypeBtn;

	[SerializeField]
	tk2dSprite speedBtnSprite;
	/// <summary>
	/// Sprite per speed type, from speed type 1.
	/// </summary>
	[SerializeField]
	string[] speedSpriteNames = new string[0];

	[SerializeField]
	tk2dSprite moveTypeBtnSprite;
	/// <summary>
	/// Sprite per move type, indexed by the move type.
	/// </summary>
	[SerializeField]
	string[] moveTypeSpriteNames = new string[0];

	public IngameHudController hud;

	public IngameHudController.UIButtonEnableController attackBtnEnable;
	public IngameHudController.UIButtonEnableController minimapBtnEnable;
	public IngameHudController.UIButtonEnableController speedBtnEnable;
	public IngameHudController.UIButtonEnableController moveTypeBtnEnable;

	bool isSetup;

	/// <summary>
	/// Runs each time the view becomes active; the buttons are wired only the first time.
	/// </summary>
	public void Setup()
	{
		if (!this.isSetup)
		{
			this.isSetup = true;

			this.attackBtnEnable = IngameHudController.UIButtonEnableController.AddComponent(this.attackBtn);
			this.minimapBtnEnable = IngameHudController.UIButtonEnableController.AddComponent(this.minimapBtn);
			this.speedBtnEnable = IngameHudController.UIButtonEnableController.AddComponent(this.speedBtn);
			this.moveTypeBtnEnable = IngameHudController.UIButtonEnableController.AddComponent(this.moveTypeBtn);

			this.attackBtn.onClick += this.OnTapAttackBtn;
			this.minimapBtn.onClick += this.OnTapMinimapBtn;
			this.speedBtn.onClick += this.OnTapSpeedBtn;
			this.moveTypeBtn.onClick += this.OnTapMoveTypeBtn;
		}

		this.RefleshSpeedBtnSprite();
		this.RefleshMoveTypeBtnSprite();
	}

	/// <summary>
	/// The party attacks forward. Dropped while another request waits.
	/// </summary>
	void OnTapAttackBtn()
	{
		this.hud.AddRequestIfUnbusy(new IngameUIRequest.DoNAct());
	}

	void OnTapMinimapBtn()
	{
		var minimapObj = this.hud.minimap.gameObject;
		minimapObj.SetActive(!minimapObj.activeSelf);
	}

	/// <summary>
	/// Steps to the next speed. Only marks the save data dirty; writing it is left to SaveManager.
	/// </summary>
	void OnTapSpeedBtn()
	{
		SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.SwitchNextSpeedType();
		SingletonMonoBehaviour<SaveManager>.Instance.IsDirtySaveData = true;
		this.RefleshSpeedBtnSprite();
	}

	void OnTapMoveTypeBtn()
	{
		SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.SwitchMoveType();
		SingletonMonoBehaviour<SaveManager>.Instance.IsDirtySaveData = true;
		this.RefleshMoveTypeBtnSprite();
	}

	public void RefleshSpeedBtnSprite()
	{
		var speedType = SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.GetSpeedType();
		SetSprite(this.speedBtnSprite, this.speedSpriteNames, speedType - 1);
	}

	public void RefleshMoveTypeBtnSprite()
	{
		var moveType = SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.GetMoveType();
		SetSprite(this.moveTypeBtnSprite, this.moveTypeSpriteNames, moveType);
	}

	static void SetSprite(tk2dSprite sprite, string[] names, int index)
	{
		if (sprite == null || names == null || index < 0 || names.Length <= index)
		{
			return;
		}
		sprite.SetSprite(names[index]);
	}

	/// <summary>
	/// Turns the four buttons on or off through their Default flag, so a button the tutorial has
	/// switched off stays off.
	/// </summary>
	public void SetEnableNeutralButtons(bool isEnable)
	{
		var flag = IngameHudController.UIButtonEnableController.EnEnableFlags.Default;
		this.attackBtnEnable.SetEnable(flag, isEnable);
		this.minimapBtnEnable.SetEnable(flag, isEnable);
		this.speedBtnEnable.SetEnable(flag, isEnable);
		this.moveTypeBtnEnable.SetEnable(flag, isEnable);
	}
}

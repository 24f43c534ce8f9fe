using System;
using UnityEngine;

/// <summary>
/// Game-wide constants. Files that name it with "using static Constants;" reach Scene and Types bare.
/// </summary>
public static class Constants
{
	/// <summary>
	/// The scenes SceneManager shows; SceneHelper turns each into its prefab name.
	/// </summary>
	public enum Scene
	{
		DebugStart,
		Title,
		Prolog,
		ResourceLoad,
		Menu,
		Ingame,
		Result
	}

	/// <summary>
	/// Older name of the Types namespace: Constants.Types.RetryDialogType.X gives the Types.RetryDialogType value.
	/// </summary>
	public static class Types
	{
		public static class RetryDialogType
		{
			public const global::Types.RetryDialogType None = global::Types.RetryDialogType.None;
			public const global::Types.RetryDialogType OkOrTitle = global::Types.RetryDialogType.OkOrTitle;
			public const global::Types.RetryDialogType YesNoOrTitle = global::Types.RetryDialogType.YesNoOrTitle;
			public const global::Types.RetryDialogType YesNoOrTitleOrAny = global::Types.RetryDialogType.YesNoOrTitleOrAny;
		}
	}

	public static class Colors
	{
		public static readonly Color ActiveColor = Color.white;
		public static readonly Color DeactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		/// <summary>A value below what is needed or below the current one.</summary>
		public static readonly Color DownParamColor = new Color(1f, 0.25f, 0.25f, 1f);
		/// <summary>A value raised above the current one.</summary>
		public static readonly Color UpParamColor = new Color(0.25f, 1f, 0.25f, 1f);
		/// <summary>Parameters raised by star fusion.</summary>
		public static readonly Color FusionEnhancementColor = new Color(1f, 0.85f, 0.2f, 1f);
		public static readonly Color ShadowColor = new Color(0f, 0f, 0f, 0.75f);
	}

	public static class ElementColors
	{
		public static readonly Color Red = new Color(1f, 0.3f, 0.3f, 1f);
		public static readonly Color Blue = new Color(0.3f, 0.5f, 1f, 1f);
		public static readonly Color Purple = new Color(0.7f, 0.35f, 1f, 1f);
		public static readonly Color Green = new Color(0.3f, 0.9f, 0.3f, 1f);
		public static readonly Color Yellow = new Color(1f, 0.9f, 0.25f, 1f);

		/// <summary>Colour of an element id (Types.ElementType); white for Undef or an unknown id.</summary>
		public static Color toColor(int elemId)
		{
			switch ((global::Types.ElementType)elemId)
			{
				case global::Types.ElementType.Red: return Red;
				case global::Types.ElementType.Blue: return Blue;
				case global::Types.ElementType.Purple: return Purple;
				case global::Types.ElementType.Green: return Green;
				case global::Types.ElementType.Yellow: return Yellow;
				default: return Color.white;
			}
		}
	}

	/// <summary>Plain colour of parameter texts (changed values show in green).</summary>
	public static readonly Color TextColor2 = Color.white;

	/// <summary>Face index of a character in the text dialogs.</summary>
	public static class Facial
	{
		public const int _01 = 0;
	}

	public static class HitProb
	{
		public const int DEFAULT_EXTRAHITPROB = 0;
	}

	public static class RepeatTime
	{
		public const int DEFAULT_EXTRAREPEATTIME = 0;
	}

	/// <summary>Letter of each rarity, by rarity number (1 is E ... 7 is SS).</summary>
	public static readonly string[] RarityAlphabet = new string[] { "", "E", "D", "C", "B", "A", "S", "SS" };

	/// <summary>Parameter ids of m_unit_grows (UnitGrowMasterManager.CalcParam).</summary>
	public static class UnitParameterId
	{
		public const int HP = Defs.UnitGrowParamId.Hp;
		public const int AP = Defs.UnitGrowParamId.Ap;
		public const int ATK = Defs.UnitGrowParamId.Atk;
		public const int DFS = Defs.UnitGrowParamId.Dfs;
		public const int AVOID = Defs.UnitGrowParamId.AvoidProb;
	}

	/// <summary>Star fusion slots, numbered from 1.</summary>
	public static class UnitFusionSlotIndex
	{
		public const int SLOT1 = 1;
		public const int SLOT2 = 2;
		public const int SLOT3 = 3;
		public const int SLOT4 = 4;
		public const int SLOT5 = 5;
		public const int SLOT6 = 6;
		public const int SLOT7 = 7;
		public const int SLOT8 = 8;
	}

	public const int DECK_NUM_MAX = 4;
	public const int DECK_SLOT_MAX = 4;
	public const int InvalidDeckId = 0;
	public const int INVALID_UNIT_ID = 0;
	public const long INVALID_UNIT_UID = 0;
	/// <summary>A fusion slot holding this unit id is locked (locked slots are negative).</summary>
	public const int FusionLockedUnitId = -1;
	public const int UNIT_COMPOUND_SELECT_MAX = 10;
	/// <summary>Star count of enemy units, which have no fusion.</summary>
	public const int UNIT_STAR_CNT_AT_ENEMY = 0;
	public const string NAME_WHEN_NONE = "None";
	public const int SAVEDATA_VERSION = 1;

	public const float MenuInDuration = 0.3f;
	public const float MenuOutDuration = 0.3f;

	public const float DragIconAlpha = 0.7f;
	public const float DragIconLargeScale = 1.2f;
	public const float DragIconFloatingOffset = 20f;

	/// <summary>Sprite of a friend map's remaining play count, by count.</summary>
	public static readonly string[] FriendMapCountRemain_SpriteNames = new string[] { "map_count_remain_00", "map_count_remain_01", "map_count_remain_02", "map_count_remain_03" };

	/// <summary>Where IniFileOperation reads the ini file: the setting GAME_INI_FILE_URL, by default this machine.</summary>
	public static readonly string IniFileUrl = Environment.GetEnvironmentVariable("GAME_INI_FILE_URL") ?? "http://localhost:9000/ini";
}

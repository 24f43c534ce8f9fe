/*
 * Declares the enumerations shared across the program, from UI choices and sort keys to unit stats
 * and element colors. ResponseCode ties into the exception classes: every AppException carries
 * one. Its values fall into commented groups: HTTP statuses, shared application codes, purchase
 * cancellation, maintenance and version states, and purchase errors.
 */
namespace Types
{
	public enum AnimationSeType
	{
		Success,
		Ultrasuccess,
		Achieve,
		FontStamp,
		ActmissionComplete
	}
	public enum Dir4
	{
		Up,
		Down,
		Left,
		Right
	}
	public enum ElementType
	{
		Undef,
		/// <summary>
		/// INVALID is an alias that shares value 0 with Undef.
		/// </summary>
		INVALID = Undef,
		Red,
		Blue,
		Purple,
		Green,
		Yellow,
		/// <summary>
		/// NumMax is 5, the same value as Yellow. It therefore equals the count of the five colors
		/// Red to Yellow (1 to 5), not a value past the last one.
		/// </summary>
		NumMax = 5
	}
	public enum GlobalTabId
	{
		/// <summary>
		/// None is -1, so Home takes 0 and Etc 4.
		/// </summary>
		None = -1,

		Home,

		Unit,

		Gacha,

		Friend,

		Etc
	}
	public enum LayoutType
	{
		None,
		Top,
		Bottom,
		SlicedSprite,
		BoxCollider,
		HalfTop,
		HalfBottom
	}
	public enum PlatformType
	{
		Unknown,
		iOS,
		Android,
		/// <summary>
		/// Undef is -1 even though it is declared last, while Unknown keeps 0, the default value.
		/// </summary>
		Undef = -1
	}
	public enum QuestFormatType
	{
		None = -1,
		/// <summary>
		/// Values start at 1, so Map is 2 and Tech is 3; the default value 0 names no member.
		/// </summary>
		StoryOrEvent = 1,
		Map,
		Tech
	}
	public enum QuestStartRoute
	{
		FirstStart,
		Restart
	}
	public enum RescueType
	{
		Normal,
		WaitingForRescue,
		RescueDone
	}
	public enum ResponseCode
	{
		ConnectDone	= -1,
		Success		= 0,

		// WebAPIコードとWWW用HTTPコード
		Http403			= 403,
		Http404			= 404,
		Http500			= 500,

		// アプリケーションコード：共通
		Timeout				= 1001,
		WWWError			= 1002,
		AssetBundleNotFound	= 1004,
		AssetBundleContentsNotFound	= 1005,
		/// <summary>リトライ上限回数に達した場合のエラー番号</summary>
		WWWRetryLimitOver	= 1006,
		/// <summary>
		/// CancelException uses this code.
		/// </summary>
		Cancele				= 1007,
		WWWParseError		= 1008,
		/// <summary>
		/// SaveDataException uses this code, and StorageSizeOverException uses StorageSizeOver.
		/// </summary>
		SaveDataError		= 1009,

		/// <summary>端末空き容量が足りない場合のエラー</summary>
		StorageSizeOver		= 1801,

		// アプリケーションコード：課金キャンセル
		/// <summary>ユーザが OS 課金キャンセルをした場合のエラー番号</summary>
		ClPurchaseSystemCanceled				= 1901,
		/// <summary>Android端末の設定を操作して課金を阻止された場合のエラー番号</summary>
		ClPurchaseSystemDisabledByAndroid		= 1902,
		/// <summary>課金処理に失敗した時のエラー番号</summary>
		ClPurchaseSystemFailed					= 1903,

		// アプリケーションコード：共通
		PlayerAlreadyRegistered					= 10000,
		BadParameter							= 10001,
		PlayerNotFound							= 10002,
		ScheduleAlreadyExit						= 10003,
		/// <summary>
		/// AppException.Get gives this code to any exception that is not already an AppException.
		/// </summary>
		FatalError								= 10004,
		PlayerLockTimeout						= 10006,
		DuplicatedRequest						= 10007,
		IncompletedRequestExists				= 10008,

		/// <summary>システム一斉メンテナンス中</summary>
		SystemMaintenance		= 20000,
		/// <summary>アカウントが BAN されている場合のエラー</summary>
		PlayerStateBan			= 20001,
		/// <summary>アプリが古いためアップデートが必要な場合のエラー</summary>
		VersionClient			= 20002,
		/// <summary>データ更新あり</summary>
		VersionUpdated			= 20003,

		// アプリケーションコード：課金
		/// <summary>すでにその課金が完了している。</summary>
		PurchaseAlreadyDone		= 40001,
		/// <summary>不正な IAP レシートのエラー</summary>
		PurchaseInvalidReceipt	= 40002,
		/// <summary>サーバの商品設定が存在しないエラー</summary>
		InvalidProductId		= 40003,
	}
	public enum RetryDialogType
	{
		None,
		OkOrTitle,
		YesNoOrAny,
		YesNoOrTitle,
		YesNoOrTitleOrAny
	}
	public enum SeType
	{
		None,
		Decision,
		Cancel,
		Select,
		OpenWindow,
		CloseWindow
	}
	public enum SortType
	{
		None = -1,
		Level,
		Level2,
		Uid,
		Deck,
		Seq,
		Cost,
		Rank,
		Star,
		Hp,
		Ap,
		Atk,
		Def,
		Elem,
		Exp,
		Coin,
		/// <summary>
		/// NumMax follows Coin and equals 15, the number of sort keys from Level to Coin.
		/// </summary>
		NumMax
	}
	public enum TheaterStoryCategory
	{
		None,
		Story,
		SubStory,
		Etc
	}
	public enum TimeoutEmulationType
	{
		None,
		Timeout1,
		Timeout2
	}
	public enum UnitInformation
	{
		/// <summary>
		/// None is -1, so Status starts at 0 and Flavor is 6.
		/// </summary>
		None = -1,
		Status,
		NormalAction,
		SkillAction,
		LeaderSkill,
		Ability,
		Element,
		Flavor
	}
	public enum UnitLabelType
	{
		None,
		Hp,
		Ap,
		Atk,
		Dfs,
		Rank,
		Lv,
		SequenceNo,
		Elem,
		Star
	}
	public enum UnitParameterType
	{
		Hp,
		Atk,
		Dfs,
		AvoidProb,
		HitProb,
		InturnActCnt,
		RepeatTime,
		Resistant,
		InturnMoveCnt,
		Default
	}
	public enum UnitStats
	{
		None,
		Viewed,
		Owned
	}
}

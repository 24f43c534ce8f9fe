/*
 * Data shapes for the technical quest result exchange. TechQuestRequestModel is what is sent: the
 * clear flag, score, floor reached, deck, damage totals and missions. TechQuestResult wraps the
 * reply, and its TechQuestClearResult holds the score, clear state, reward items, items after the
 * run and reward dialogs. StageResultModel reads the score and the after-run items from it.
 */
namespace TechQuestOperation
{
	/// <summary>テクニカルクエストのスコア情報.</summary>
	public class TechQuestScoreInfo
	{
		/// <summary>主人公、フレンドナイトのダメージ総量.</summary>
		public int totalDamage;
	}

	/// <summary>テクニカルクエスト送信スコアモデル.</summary>
	public class TechQuestRequestModel
	{
		/// <summary>脱出判定.</summary>
		public bool cleared;
		/// <summary>スコア(fake).</summary>
		public int score;
		/// <summary>到達フロア数.</summary>
		public int floor;
		/// <summary>脱出成功時判定に必要なデフォルトデッキ情報とかを含める</summary>
		public FixedDeckModel deck;
		/// <summary>
		/// Carries the damage total that goes with the score.
		/// </summary>
		public TechQuestScoreInfo scoreInfo;
		public PlayerMissionBaseModel[] playerMissions;
	}

	/// <summary>テクニカルクエストリザルトAPIのコンテナ.</summary>
	public class TechQuestResult : WWWModel
	{
		public TechQuestClearResult commonResult;
	}

	/// <summary>TechQuestリザルト追加項目モデル.</summary>
	public class TechQuestClearResult
	{
		public ScoreOperation.QuestScoreResult scoreResult;
		/// <summary>テクニカルクエストクリア状態情報.</summary>
		public PlayerTechquestModel techquestState;
		/// <summary>クリアしたフロア数.</summary>
		public int floor;
		/// <summary>テクニカルクエスト初回報酬.</summary>
		public RewardItemModel floorFirstRewardItem;
		/// <summary>テクニカルクエスト２回目以降の報酬.</summary>
		public RewardItemModel floorSecondRewardItem;

		/// <summary>アイテム消費確認用情報.</summary>
		public UserItemModel[] afterPlayerItems;

		/// <summary>報酬獲得ダイアログデータ.</summary>
		public TextDialogDataModel[] infoDialogs;
	}
}

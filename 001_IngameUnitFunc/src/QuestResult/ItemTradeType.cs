namespace QuestResult {
	//----------------------------------------------------------------------------
	/// <summary>
	/// アイテム交換
	/// </summary>
	//----------------------------------------------------------------------------
	public static class ItemTradeType {
		/// <summary>
		/// These are plain int constants, so any int fits where they are expected. 0 means no
		/// action.
		/// </summary>
		public const int ItemTrade_None = 0; //何もしない
		public const int ItemTrade_Trade = 1; //交換
		public const int ItemTrade_Favor = 2; //プレゼント
	}



	
}//namespace QuestResult

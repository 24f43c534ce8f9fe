namespace Types
{
	/// <summary>
	/// What an end room's bonus box holds (BattleManager.BonusButton.itemKind).
	/// </summary>
	public static class ItemKind
	{
		/// <summary>A safety chest: always shown with the PLUSV box visual.</summary>
		public const int safetyChest = 4;

		/// <summary>The colour of a bonus box: the rarity of the item it holds (0 when it holds no item).</summary>
		public static int GetColorType(int itemKind, int itemId)
		{
			var item = SingletonMonoBehaviour<MasterManager>.Instance.ItemMasters.getOrNull(itemId);
			return item == null ? 0 : item.rarity;
		}
	}
}

/// <summary>
/// Picks an enemy and a level for a quest floor, using fixed tables. LotteryEnemy wraps the floor
/// onto a nine-floor cycle. It gathers the rows of EnemyProbabilities for that floor and makes a
/// weighted draw over their weights. GetLevelByFloor splits the floor into a three-floor band and a
/// position within that band. It reads the base level for that position from LevelByFloor and adds
/// three levels for each completed band. The two methods share no state beyond these static tables.
/// </summary>
public static class QuestEnemySetting
{
	/// <summary>
	/// Base level for each position within a three-floor band. Its length of three matches the
	/// divisor in GetLevelByFloor.
	/// </summary>
	public static int[] LevelByFloor = new int[]
	{
		0,
		1,
		2
	};

	/// <summary>
	/// Rows of floor, enemy id and relative weight. Each floor from 0 to 8 has its weights sum to
	/// 100: floors 0–2 give 5×12+4×10, floors 3–5 give 5×8+4×10+5×4, and floors 6–8 give 10×6+4×10.
	/// LotteryEnemy keeps the rows for a floor in table order, and the draw walks them in that
	/// order.
	/// </summary>
	public static EnemyProbability[] EnemyProbabilities = new EnemyProbability[]
	{
		new EnemyProbability(0, 400000064, 12),
		new EnemyProbability(0, 400000066, 12),
		new EnemyProbability(0, 400000068, 12),
		new EnemyProbability(0, 400000070, 12),
		new EnemyProbability(0, 400000072, 12),
		new EnemyProbability(0, 400000014, 10),
		new EnemyProbability(0, 400000015, 10),
		new EnemyProbability(0, 400000016, 10),
		new EnemyProbability(0, 400000017, 10),
		new EnemyProbability(1, 400000064, 12),
		new EnemyProbability(1, 400000066, 12),
		new EnemyProbability(1, 400000068, 12),
		new EnemyProbability(1, 400000070, 12),
		new EnemyProbability(1, 400000072, 12),
		new EnemyProbability(1, 400000014, 10),
		new EnemyProbability(1, 400000015, 10),
		new EnemyProbability(1, 400000016, 10),
		new EnemyProbability(1, 400000017, 10),
		new EnemyProbability(2, 400000064, 12),
		new EnemyProbability(2, 400000066, 12),
		new EnemyProbability(2, 400000068, 12),
		new EnemyProbability(2, 400000070, 12),
		new EnemyProbability(2, 400000072, 12),
		new EnemyProbability(2, 400000014, 10),
		new EnemyProbability(2, 400000015, 10),
		new EnemyProbability(2, 400000016, 10),
		new EnemyProbability(2, 400000017, 10),
		new EnemyProbability(3, 400000074, 8),
		new EnemyProbability(3, 400000076, 8),
		new EnemyProbability(3, 400000078, 8),
		new EnemyProbability(3, 400000080, 8),
		new EnemyProbability(3, 400000082, 8),
		new EnemyProbability(3, 400000014, 10),
		new EnemyProbability(3, 400000015, 10),
		new EnemyProbability(3, 400000016, 10),
		new EnemyProbability(3, 400000017, 10),
		new EnemyProbability(3, 400000065, 4),
		new EnemyProbability(3, 400000067, 4),
		new EnemyProbability(3, 400000069, 4),
		new EnemyProbability(3, 400000071, 4),
		new EnemyProbability(3, 400000073, 4),
		new EnemyProbability(4, 400000074, 8),
		new EnemyProbability(4, 400000076, 8),
		new EnemyProbability(4, 400000078, 8),
		new EnemyProbability(4, 400000080, 8),
		new EnemyProbability(4, 400000082, 8),
		new EnemyProbability(4, 400000014, 10),
		new EnemyProbability(4, 400000015, 10),
		new EnemyProbability(4, 400000016, 10),
		new EnemyProbability(4, 400000017, 10),
		new EnemyProbability(4, 400000065, 4),
		new EnemyProbability(4, 400000067, 4),
		new EnemyProbability(4, 400000069, 4),
		new EnemyProbability(4, 400000071, 4),
		new EnemyProbability(4, 400000073, 4),
		new EnemyProbability(5, 400000074, 8),
		new EnemyProbability(5, 400000076, 8),
		new EnemyProbability(5, 400000078, 8),
		new EnemyProbability(5, 400000080, 8),
		new EnemyProbability(5, 400000082, 8),
		new EnemyProbability(5, 400000014, 10),
		new EnemyProbability(5, 400000015, 10),
		new EnemyProbability(5, 400000016, 10),
		new EnemyProbability(5, 400000017, 10),
		new EnemyProbability(5, 400000065, 4),
		new EnemyProbability(5, 400000067, 4),
		new EnemyProbability(5, 400000069, 4),
		new EnemyProbability(5, 400000071, 4),
		new EnemyProbability(5, 400000073, 4),
		new EnemyProbability(6, 400000075, 6),
		new EnemyProbability(6, 400000077, 6),
		new EnemyProbability(6, 400000079, 6),
		new EnemyProbability(6, 400000081, 6),
		new EnemyProbability(6, 400000083, 6),
		new EnemyProbability(6, 400000074, 6),
		new EnemyProbability(6, 400000076, 6),
		new EnemyProbability(6, 400000078, 6),
		new EnemyProbability(6, 400000080, 6),
		new EnemyProbability(6, 400000082, 6),
		new EnemyProbability(6, 400000010, 10),
		new EnemyProbability(6, 400000011, 10),
		new EnemyProbability(6, 400000012, 10),
		new EnemyProbability(6, 400000013, 10),
		new EnemyProbability(7, 400000075, 6),
		new EnemyProbability(7, 400000077, 6),
		new EnemyProbability(7, 400000079, 6),
		new EnemyProbability(7, 400000081, 6),
		new EnemyProbability(7, 400000083, 6),
		new EnemyProbability(7, 400000074, 6),
		new EnemyProbability(7, 400000076, 6),
		new EnemyProbability(7, 400000078, 6),
		new EnemyProbability(7, 400000080, 6),
		new EnemyProbability(7, 400000082, 6),
		new EnemyProbability(7, 400000010, 10),
		new EnemyProbability(7, 400000011, 10),
		new EnemyProbability(7, 400000012, 10),
		new EnemyProbability(7, 400000013, 10),
		new EnemyProbability(8, 400000075, 6),
		new EnemyProbability(8, 400000077, 6),
		new EnemyProbability(8, 400000079, 6),
		new EnemyProbability(8, 400000081, 6),
		new EnemyProbability(8, 400000083, 6),
		new EnemyProbability(8, 400000074, 6),
		new EnemyProbability(8, 400000076, 6),
		new EnemyProbability(8, 400000078, 6),
		new EnemyProbability(8, 400000080, 6),
		new EnemyProbability(8, 400000082, 6),
		new EnemyProbability(8, 400000010, 10),
		new EnemyProbability(8, 400000011, 10),
		new EnemyProbability(8, 400000012, 10),
		new EnemyProbability(8, 400000013, 10)
	};

	public static int GetLevelByFloor(int floor)
	{
		// Counts the completed three-floor bands; each one adds 3 to the level.
		int num = floor / 3;
		floor %= 3;
		// The remainder is always below 3, so this fallback only runs if LevelByFloor is made
		// shorter than three entries.
		if (QuestEnemySetting.LevelByFloor.Length <= floor)
		{
			return QuestEnemySetting.LevelByFloor[QuestEnemySetting.LevelByFloor.Length - 1];
		}
		// Example: floor 7 gives num 2 and position 1, so the level is 1+6=7. With the current
		// table the level equals the floor for any non-negative floor.
		return QuestEnemySetting.LevelByFloor[floor] + num * 3;
	}

	public static int LotteryEnemy(RandomWrapper rnd, int floor)
	{
		// Wraps the floor onto the nine floors in the table, so floor 10 draws from floor 1's
		// rows.
		floor %= 9;
		System.Collections.Generic.List<EnemyProbability> list = new System.Collections.Generic.List<EnemyProbability>();
		int num = 0;
		EnemyProbability[] enemyProbabilities = QuestEnemySetting.EnemyProbabilities;
		for (int i = 0; i < enemyProbabilities.Length; i++)
		{
			EnemyProbability enemyProbability = enemyProbabilities[i];
			if (enemyProbability.floor == floor)
			{
				list.Add(enemyProbability);
				// num becomes the total weight, which is 100 for every floor currently in the
				// table.
				num += enemyProbability.enemyProbability;
			}
		}
		// The draw is meant to land between zero and the total weight. Each row then claims a span
		// as wide as its weight.
		int num2 = rnd.Int_0ToUnder(num);
		foreach (EnemyProbability current in list)
		{
			// Example on floor 0 with a draw of 65: the five weight-12 rows reduce it to 5. Then
			// 5<10 picks 400000014.
			if (num2 < current.enemyProbability)
			{
				return current.enemyId;
			}
			num2 -= current.enemyProbability;
		}
		// Reached only if no row absorbs the draw, such as when the floor has no rows or the draw
		// is at or above the total.
		return -1;
	}
}

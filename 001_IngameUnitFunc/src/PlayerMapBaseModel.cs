/*
 * Holds one player map: long id and originalId, name, rank, pattern, seed, tileset and icon, level
 * and experience ints, enemy, treasure and trap levels, and a high score stamped with a DateTime.
 */
using System;

public class PlayerMapBaseModel {
	public long id ;
	public int playerId ;
	public int playCount ;
	public long originalId ;
	public string mapName ;
	public int mapRank ;
	public int mapPattern ;
	public int reincarnate ;
	public int tilesetId ;
	public int iconId ;
	public int mapSeed ;
	public int creator ;
	public int patternGrowth ;
	/// <summary>
	/// These three pattern fields are strings, null by default, unlike the int mapPattern and
	/// patternGrowth.
	/// </summary>
	public string patternTreasures ;
	public string patternAddTreasures ;
	public string patternRareTreasures ;
	public int mapLevel ;
	public int mapLevelMax ;
	public int mapExp ;
	public int enemyLevel ;
	public int treasureLevel ;
	public int trapLevel ;
	public int highScore ;
	public DateTime highScoreUpdatedAt ;


	public PlayerMapBaseModel() {
	}

	public PlayerMapBaseModel (PlayerMapBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerMapBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}

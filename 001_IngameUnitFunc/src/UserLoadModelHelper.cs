/*
 * Converts loaded player data into a UserBaseModel. Scalar fields are copied, and the units, decks
 * and items arrays are assigned by reference, so both models share them. Each array of base
 * records is then walked in order to fill the sorted maps of the new model. Every array walked
 * must be non-null. A duplicate key in any map makes Dictionary.Add throw and stops the
 * conversion.
 */
using System.Text;

public static class UserLoadModelHelper
{
    static public UserBaseModel ToUserBaseModel(this UserLoadModel self)
    {
        var _userBaseModel = new UserBaseModel();
        _userBaseModel.id = self.id;
        _userBaseModel.level = self.level;
        _userBaseModel.exp = self.exp;
        _userBaseModel.stamina = self.stamina;
        _userBaseModel.staminaUpdateAt = self.staminaUpdateAt;
        _userBaseModel.units = self.units;
        _userBaseModel.activeDeckId = self.active_deck;
        _userBaseModel.unitDecks = new UnitDeckModel[self.decks.Length];
        _userBaseModel.coin = self.coin;
        _userBaseModel.gem = self.gem;

        _userBaseModel.unitDecks = self.decks;

        _userBaseModel.items = self.items;
        // maps is the one array field converted into a new List rather than shared.
        _userBaseModel.maps = self.maps.ToList();
        _userBaseModel.reviewed = self.reviewed;
		_userBaseModel.inviteCnt = self.inviteCnt;
        _userBaseModel.hasPayment = self.hasPayment;
        _userBaseModel.emblemId = self.emblemId;
        _userBaseModel.isLockEmblem = self.isLockEmblem;

        _userBaseModel.offerWallUrl = self.offerWallUrl;


        foreach (var _playerMissionBaseModel in self.missions)
        {
            // Missions are keyed by missionId; each record is wrapped in a new PlayerMissionModel.
            _userBaseModel.missionMap.Add(_playerMissionBaseModel.missionId,
                new PlayerMissionModel(_playerMissionBaseModel));
        }
        // Builds a tab-separated table with a header row and one row per theater story, with
        // updatedAt formatted by ToYMDHMS.
        var builder = new StringBuilder();
        builder.AppendLine("theaterStory");
        builder.AppendLine("id\tplayedCount\tupdatedAt");
        foreach (var _playerTheaterStoryBaseModel in self.theaterStories)
        {
            _userBaseModel.theaterStoryMap.Add(_playerTheaterStoryBaseModel.storyId,
                new PlayerTheaterStoryModel(_playerTheaterStoryBaseModel));
            builder.AppendLine(
                ""
                + _playerTheaterStoryBaseModel.storyId + "\t"
                + _playerTheaterStoryBaseModel.playedCount + "\t"
                + DateTimeFormatHelper.ToYMDHMS(_playerTheaterStoryBaseModel.updatedAt)
                );
        }

        // The row index gives the stats type: with stats {{101,102},{103}}, units 101 and 102 map
        // to type 1 and unit 103 to type 2. A unit id listed in two rows throws on Add.
        for (var typeIdx = 0; typeIdx < self.stats.Length; ++typeIdx)
        {
            foreach (var unitId in self.stats[typeIdx])
            {
                _userBaseModel.stats.Add(unitId, (Types.UnitStats)(typeIdx + 1));
            }
        }
        foreach (var normalSector in self.sectors)
        {
            // Only sectors with mapId 0 are kept. They are stored as the base records themselves,
            // not wrapped.
            if (normalSector.mapId == 0)
            {
                _userBaseModel.normalSectors.Add(normalSector.sectorId, normalSector);
            }
        }
        _userBaseModel.tutorialId = self.tutorialId;

        _userBaseModel.unitBox = self.unitBox;

		foreach (var playerQuestStateModel in self.questStates)
		{
			// Quest states are keyed by deckId, so two states for the same deck throw.
			_userBaseModel.questStates.Add(playerQuestStateModel.deckId,
				new PlayerQuestStateModel(playerQuestStateModel));
		}


		foreach (var playerAchievementTimeBaseModel in self.achievements)
		{
			// Achievements, techquests, quest blocks and emblems are each wrapped in their model
			// type and keyed by their own id.
			_userBaseModel.achievements.Add(
				playerAchievementTimeBaseModel.achievementId,
				new PlayerAchievementTimeModel(
					playerAchievementTimeBaseModel));
		}

		foreach (var playerTechquestBaseModel in self.techquestStates)
		{
			_userBaseModel.techquestStates.Add(
				playerTechquestBaseModel.techquestId,
				new PlayerTechquestModel(
					playerTechquestBaseModel));
		}

		foreach (var playerQuestBlockBaseModel in self.questBlocks)
		{
			_userBaseModel.questBlocks.Add(
				playerQuestBlockBaseModel.blockId,
				new PlayerQuestBlockModel(
					playerQuestBlockBaseModel));
		}

		foreach (var playerEmblemBaseModel in self.emblems)
		{
			_userBaseModel.emblems.Add(
				playerEmblemBaseModel.emblemId,
				new PlayerEmblemModel(
					playerEmblemBaseModel));
		}

        return _userBaseModel;
    }
}
